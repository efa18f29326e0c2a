/*
 * Scatters random cloud prefabs at rising heights and keeps adding more as the distance checker
 * moves past the last spawn height. Start places six; after that, Update adds one per frame while
 * spawnPosition is below the checker, or above it when reverseSpawn is set.
 */
using UnityEngine;

public class SpawningClouds : MonoBehaviour 
{
    public GameObject cloudPrefab_1;
    public GameObject cloudPrefab_2;
    public GameObject cloudPrefab_3;

    public float cloudDistance;

    public int maxScale = 10;
    public int minScale = 5;

    public int sideDistance = 33;

    public int minTopDistance = 10;
    public int maxTopDistance = 30;
    
    public int spawnPosition = -30;

    public Transform distanceChecker;
    public bool reverseSpawn = false;

    private GameObject cloudPrefab;
    private void Start()
    {
        SpawnCloud();
        SpawnCloud();
        SpawnCloud();
        SpawnCloud();
        SpawnCloud();
        SpawnCloud();
    }
    private void SpawnCloud()
    {
        // Range(0, 3) yields 0, 1 or 2; 0 falls to the last branch, so each prefab has a one in
        // three chance.
        int randomNumb = Random.Range(0, 3);

        if (randomNumb == 1)
        {
            cloudPrefab = cloudPrefab_1;
        }
        else if (randomNumb == 2)
        {
            cloudPrefab = cloudPrefab_2;
        }
        else
        {
            cloudPrefab = cloudPrefab_3;
        }

        // Integer overload: with the defaults, each cloud is 10 to 29 units above the previous
        // one.
        spawnPosition += Random.Range(minTopDistance, maxTopDistance);
        GameObject cl = (GameObject)Instantiate(cloudPrefab, new Vector3(Random.Range(-sideDistance, sideDistance), spawnPosition, cloudDistance), Quaternion.identity);

        // Also the integer overload, so default scales are whole numbers from 5 to 9.
        float scale = Random.Range(minScale, maxScale);
        cl.transform.localScale = new Vector3(scale, scale, scale);
    }

    private void Update()
    {
        if (!reverseSpawn)
        {
            if (spawnPosition < distanceChecker.position.y)
            {
                SpawnCloud();
            }
        }

        if (reverseSpawn)
        {
            if (spawnPosition > distanceChecker.position.y)
            {
                SpawnCloud();
            }
        }
    }
}
