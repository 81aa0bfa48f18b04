/*
 * Fills a tile slot with one prefab from tiles, chosen at random or by currentIndex. The copy gets
 * a random rotation in 90-degree steps on each enabled axis. Earlier copies are first removed by
 * matching child names against the prefabs.
 */
using UnityEngine;

/// <summary>
/// Makes clicks in the scene view select this object instead of the spawned child.
/// </summary>
[SelectionBase]
public class TileElement : MonoBehaviour {

	public GameObject[] tiles;
	public int currentIndex;
	public bool needRandomRotationX = true;
	public bool needRandomRotationY = true;
	public bool needRandomRotationZ = true;
	
	void Start () {
	
	}

	public void RefreshView()
	{
		RemoveAllChildren ();
		GameObject randomObject = GetRandomGameObject (tiles);
		if (randomObject) {
			randomObject.transform.parent = transform;
			randomObject.transform.localPosition = Vector3.zero;
			int randomRotationX = 0;
			int randomRotationY = 0;
			int randomRotationZ = 0;
			if (needRandomRotationX)
				randomRotationX = UnityEngine.Random.Range (0, 4)*90;
			if (needRandomRotationY)
				randomRotationY = UnityEngine.Random.Range (0, 4) * 90;
			if (needRandomRotationZ)
				randomRotationZ = UnityEngine.Random.Range (0, 4) * 90;
			randomObject.transform.localEulerAngles = new Vector3 (randomRotationX, randomRotationY, randomRotationZ);
		}
	}

	public void RefreshWithIndex()
	{
		RemoveAllChildren ();
		GameObject randomObject = Instantiate (tiles [currentIndex]);
		if (randomObject) {
			randomObject.transform.parent = transform;
			randomObject.transform.localPosition = Vector3.zero;
			int randomRotationX = 0;
			int randomRotationY = 0;
			int randomRotationZ = 0;
			if (needRandomRotationX)
				randomRotationX = UnityEngine.Random.Range (0, 4)*90;
			if (needRandomRotationY)
				randomRotationY = UnityEngine.Random.Range (0, 4) * 90;
			if (needRandomRotationZ)
				randomRotationZ = UnityEngine.Random.Range (0, 4) * 90;
			randomObject.transform.localEulerAngles = new Vector3 (randomRotationX, randomRotationY, randomRotationZ);
		}
	}

	GameObject GetRandomGameObject(GameObject[] array)
	{
		if (array.Length > 0) {
			// Stored so RefreshWithIndex can later rebuild the same prefab.
			currentIndex = UnityEngine.Random.Range (0, array.Length);
			return Instantiate(array[currentIndex]);
		}
		return null;
	}

	void RemoveAllChildren ()
	{
		int childCount = transform.childCount;
		// Runs backwards because DestroyImmediate removes each child at once, which would shift
		// the later indices.
		for (int i = childCount - 1; i >= 0; i--)
		{
			if (GameObjectInArray(transform.GetChild(i).gameObject, tiles)) {
				DestroyImmediate (transform.GetChild (i).gameObject);
			}
		}
	}

	bool GameObjectInArray(GameObject obj, GameObject[] array)
	{
		if (obj)
		foreach (GameObject go in array) {
			// Instantiate names each copy as the prefab name plus (Clone), so only children
			// spawned from tiles match and any other children stay.
			if (obj.name == go.name + "(Clone)") {
				return true;
			}
		}
		return false;
	}
}
