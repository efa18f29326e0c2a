/*
 * Keeps randomly chosen branch prefabs spawning in a column ahead of a tracked transform. Start
 * places six, and Update adds one whenever the next spawn height falls behind distanceChecker.
 */
using UnityEngine;

public class BlurBranchSpawner : MonoBehaviour {
	
	public GameObject branchPrefab_1;
	public GameObject branchPrefab_2;
	public GameObject branchPrefab_3;
	public GameObject branchPrefab_4;
	
	private GameObject branchPrefab;
	
	public float branchDistance;
	
	public Transform distanceChecker;
	
	public bool reverseSpawn;
	
	public float sideDistance = -0.4f;
	
	public int minTopDistance = 5;
	public int maxTopDistance = 15;
	
	public int spawnPosition = -10;
	
	// Use this for initialization
	void Start () {
		SpawnBranch();
		SpawnBranch();
		SpawnBranch();
		SpawnBranch();
		SpawnBranch();
		SpawnBranch();
	}
	
	void SpawnBranch()
	{
		// Range(0,5) yields 0 to 4, and both 3 and 4 select branchPrefab_4, so it is chosen twice
		// as often as each of the others.
		int random = Random.Range(0,5);
		if(random == 0)
		branchPrefab = branchPrefab_1;
		else if(random == 1)
		branchPrefab = branchPrefab_2;
		else if(random == 2)
		branchPrefab = branchPrefab_3;
		else
		branchPrefab = branchPrefab_4;
		
		
		// Integer Range excludes the maximum, so each step is 5 to 14 with the defaults; for
		// example, -10 plus 7 gives -3.
		spawnPosition+=Random.Range(minTopDistance, maxTopDistance);
		
		Instantiate(branchPrefab, new Vector3(Random.Range (sideDistance,0f) ,spawnPosition,branchDistance), Quaternion.identity);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(!reverseSpawn)
		{
			// Spawns at most one branch per frame.
			if(spawnPosition<distanceChecker.position.y)
			{
			SpawnBranch();
			return;
			}
		}

		if(reverseSpawn)
		{
			if(spawnPosition>distanceChecker.position.y)
			{
			SpawnBranch();
			}
		}
	}
}
