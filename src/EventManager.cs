using UnityEngine;

public class EventManager : MonoBehaviour
{
	public static EventManager instance; // Singelton

    void Awake()
	{
        // If several instances exist, the last one to run Awake wins.
        instance = this;
    }

	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{

	}
}
