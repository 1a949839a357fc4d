/*
 * Declares the fishing sequence states; None is 0 and the default.
 */
using UnityEngine;


public enum FishingStates {None, Starting, PrepareFishing, ReadyToFish, Fishing, SequenceCompleted, NextSequence, Success, Failed}
