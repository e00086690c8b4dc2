/*
 * At Start, fills this object with a row of reflection prefabs loaded from Resources and parented
 * under it.
 */
using UnityEngine;

public class WaterReflectionSpawnerScript : MonoBehaviour
{
    GameObject waterReflectionPrefab;
    [SerializeField] int numReflections;
    [SerializeField] float xOffset;
    [SerializeField] float yOffset;
    Vector3 localPos;
    // Start is called before the first frame update
    void Start()
    {
        localPos = Vector3.up * yOffset;
        waterReflectionPrefab = Resources.Load("Prefabs/Game Objects/WaterReflection") as GameObject;
        for(int i = 0; i < numReflections; i++)
        {
            GameObject reflection = Instantiate(waterReflectionPrefab, Vector3.zero, Quaternion.identity);
            reflection.transform.SetParent(transform);
            // Copy i sits at local (xOffset*i, yOffset). For example, xOffset 2 with three copies
            // gives x positions 0, 2 and 4.
            reflection.transform.localPosition = localPos + (Vector3.right * xOffset) * i;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
