using UnityEngine;

public class CameraScript : MonoBehaviour {

    private GameObject cloud;
    public GameObject cloudsPrefab;

	// Use this for initialization
	void Start () {
        cloud = Instantiate(cloudsPrefab, transform.position, Quaternion.identity);
	}
	
	// Update is called once per frame
	void Update () {
        cloud.transform.position = new Vector3(transform.position.x, transform.position.y - 0.2f, -2);
	}
}
