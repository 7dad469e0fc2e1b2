using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    private GameManager game;

    public GameObject reward;
    public GameObject penalty;

    [System.Serializable]
    public struct SpawnRange
    {
        public float minX;
        public float maxX;
        public float minY;
        public float maxY;
    }

    public SpawnRange spawnRange;

    public float inventoryItemPadding;

    public float inventoryLayerHeight;

    public int cookiesPerLayer;           // The number of cookies displayed before 'stacking' more above them

    public float imageScale;

    public float yBottom;

    List<GameObject> gameObjects;

    // Start is called before the first frame update
    void Start()
    {
        // Instance is assigned in GameManager.Awake, so it is already set here.
        game = GameManager.Instance;
        // Created in Start, so the list is null until Start has run.
        gameObjects = new List<GameObject>();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
