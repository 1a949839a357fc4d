/*
 * Replaces every occupied cell of a tilemap with one tile and color, spread over time by a
 * coroutine. ChangeTiles starts it, and Start calls ChangeTiles when test is set. The coroutine
 * stops when the component is disabled, which leaves the change partly done.
 */
using MoreMountains.InventoryEngine;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TileChangerController : MonoBehaviour
{
    [SerializeField] private Tilemap tilemap;
    [SerializeField] private TileBase newTile;
    [SerializeField] private Color newColor = Color.white;

    [SerializeField] private float changeInterval = 0.1f;
    [SerializeField] private int maxChangesPerFrame = 10;

    [SerializeField] private bool test = false;

    private void Start()
    {
        if (test)
        {
            ChangeTiles();
        }
    }

    public void ChangeTiles()
    {
        StartCoroutine(ChangeTilesProgressively());
    }
    
    private System.Collections.IEnumerator ChangeTilesProgressively()
    {
        BoundsInt bounds = tilemap.cellBounds;
        int changes = 0;

        // Rows run from top to bottom, and each row runs left to right. Empty cells are skipped
        // and do not count toward the batch.
        for (int y = bounds.yMax - 1; y >= bounds.yMin; y--)
        {
            for (int x = bounds.xMin; x < bounds.xMax; x++)
            {
                Vector3Int tilePosition = new Vector3Int(x, y, 0);

                if (tilemap.GetTile(tilePosition) != null)
                {
                    tilemap.SetTile(tilePosition, newTile);
                    tilemap.SetColor(tilePosition, newColor);
                    
                    changes++;

                    // The coroutine pauses after each batch. For example, 25 tiles with a batch of
                    // 10 pause after the 10th and 20th tiles, and the last 5 finish without a
                    // pause. A batch size of 0 or less pauses after every tile.
                    if (changes >= maxChangesPerFrame)
                    {
                        changes = 0;

                        yield return new WaitForSeconds(changeInterval);
                    }
                }
            }
        }
    }
    
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    
}
