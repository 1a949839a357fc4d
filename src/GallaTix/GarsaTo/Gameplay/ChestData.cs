/*
 * Holds one serializable flag for a chest's saved-used state.
 */
namespace GallaTix.GarsaTo.Gameplay
{
    [System.Serializable]
    public struct ChestData
    {
        public bool isUsedSaved;
    }
}
