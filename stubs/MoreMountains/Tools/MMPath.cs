// Stand-in for MoreMountains.Tools' MMPath: an object that walks its list of points (offsets from where it started) each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    [Serializable]
    public class MMPathMovementElement
    {
        public Vector3 PathElementPosition;
    }

    public class MMPath : MonoBehaviour
    {
        public enum CycleOptions { BackAndForth, Loop, OnlyOnce }
        public enum MovementDirection { Ascending, Descending }

        public CycleOptions CycleOption = CycleOptions.Loop;
        public MovementDirection LoopInitialMovementDirection = MovementDirection.Ascending;
        public List<MMPathMovementElement> PathElements = new List<MMPathMovementElement>();
        /// <summary>When set, its points are used instead of this path's own.</summary>
        public MMPath ReferenceMMPath;
        public bool AbsoluteReferencePath;
        public float MovementSpeed = 1f;
        public float MinDistanceToGoal = 0.1f;
        public bool CanMove = true;

        protected bool _active, _endReached;
        protected int _direction = 1, _currentIndex;
        protected Vector3 _initialPosition, _previousPoint;
        protected bool _originalTransformPositionStatus;
        protected Vector3 _originalTransformPosition;
        protected IEnumerator<Vector3> _currentPoint;

        protected virtual void Start() => Initialization();

        public virtual void Initialization()
        {
            _active = true;
            _endReached = false;
            if (ReferenceMMPath != null && ReferenceMMPath != this && ReferenceMMPath.PathElements != null && ReferenceMMPath.PathElements.Count > 0)
            {
                if (AbsoluteReferencePath) transform.position = ReferenceMMPath.transform.position;
                PathElements = ReferenceMMPath.PathElements;
            }
            if (PathElements == null || PathElements.Count < 1) return;
            _direction = LoopInitialMovementDirection == MovementDirection.Ascending ? 1 : -1;
            _initialPosition = transform.position;
            _currentPoint = GetPathEnumerator();
            _previousPoint = _currentPoint.Current;
            _currentPoint.MoveNext();
            if (!_originalTransformPositionStatus)
            {
                _originalTransformPositionStatus = true;
                _originalTransformPosition = transform.position;
            }
        }

        /// <summary>Yields the points in the order the cycle option gives, forever (OnlyOnce stays on the last).</summary>
        public virtual IEnumerator<Vector3> GetPathEnumerator()
        {
            if (PathElements == null || PathElements.Count < 1) yield break;
            int index = _direction > 0 ? 0 : PathElements.Count - 1;
            while (true)
            {
                _currentIndex = index;
                yield return PathElements[index].PathElementPosition;
                if (PathElements.Count <= 1) continue;
                switch (CycleOption)
                {
                    case CycleOptions.Loop:
                        index += _direction;
                        if (index < 0) index = PathElements.Count - 1;
                        else if (index >= PathElements.Count) index = 0;
                        break;
                    case CycleOptions.BackAndForth:
                        if (index <= 0) _direction = 1;
                        else if (index >= PathElements.Count - 1) _direction = -1;
                        index += _direction;
                        break;
                    case CycleOptions.OnlyOnce:
                        if (index <= 0) _direction = 1;
                        else if (index >= PathElements.Count - 1) { _direction = 0; _endReached = true; }
                        index += _direction;
                        break;
                }
            }
        }

        /// <summary>The point being walked to, in world space.</summary>
        protected virtual Vector3 CurrentPoint() => _originalTransformPosition + (_currentPoint != null ? _currentPoint.Current : Vector3.zero);

        protected virtual void Update()
        {
            if (!_active || !CanMove || _endReached || _currentPoint == null) return;
            var target = CurrentPoint();
            transform.position = Vector3.MoveTowards(transform.position, target, MovementSpeed * Time.deltaTime);
            if (Vector3.Distance(transform.position, target) <= MinDistanceToGoal)
            {
                _previousPoint = _currentPoint.Current;
                _currentPoint.MoveNext();
            }
        }
    }
}
