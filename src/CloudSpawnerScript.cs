/*
 * Spawns clouds from a prefab in Resources as children of this object, once at start and then
 * every spawnDelay seconds, at a random vertical offset, moving right at cloudSpeed.
 */
using UnityEngine;

public class CloudSpawnerScript : MonoBehaviour
{
    private GameObject cloudPrefab;

    public float spawnDelay = 4f;
    public Vector2 verticalOffsetRange;
    public Vector3 targetPoint;
    public float cloudSpeed;

    // Start is called before the first frame update
    void Start()
    {
        cloudPrefab = Resources.Load("Prefabs/Game Objects/Cloud") as GameObject;

        // spawnDelay is read only here, so changing it later does not change the repeat interval.
        InvokeRepeating("SpawnCloud", 0f, spawnDelay);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SpawnCloud()
    {
       
        // verticalOffsetRange.x is the lower bound and .y the upper bound of the offset.
        Vector3 randOffset = new Vector3(0f, Random.Range(verticalOffsetRange.x, verticalOffsetRange.y), 0f);
        GameObject clonedCloud = Instantiate(cloudPrefab, transform.position + randOffset, Quaternion.identity, this.transform);
        clonedCloud.GetComponent<Rigidbody2D>().velocity = Vector3.right * cloudSpeed;
        // The cloud takes the spawner's local scale, so it keeps that size relative to its parent.
        clonedCloud.transform.localScale = this.transform.localScale;
    }

}
