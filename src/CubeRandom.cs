using UnityEngine;

public class CubeRandom : MonoBehaviour
{
    public Transform[] g1;
    private float[] srcBrightness;
    private int random ;
    private float time;
	// Use this for initialization
	void Start ()
	{
	    if (g1 == null || g1.Length == 0)
        {
            // When nothing is assigned in the inspector, children tagged "Random" are collected
            // instead.
            g1 = U3DUtils.FindChildsRecursivelyEqualsTag(transform, "Random");
            LogUtil.Log("CubeRandom", "g1.Length: "+g1.Length);
        }
        
        if (g1 != null)
        {
            srcBrightness = new float[g1.Length];
        }
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

	void FixedUpdate()
    {
        // Measured in real time, once every half second.
        if (Time.realtimeSinceStartup - time >= 0.5f)
        {
            randomFlare();
            time = Time.realtimeSinceStartup;
        }
    }
	void randomFlare()
    {
        if (g1 != null && g1.Length > 0)
        {
            for (int j = 0; j < g1.Length; j++)
            {
                // The upper bound of Random.Range for int is exclusive, so the index is from 3 to
                // Length−2; with four cubes or fewer it is the last one, Length−1.
                random = Random.Range(Mathf.Min(3, g1.Length - 1),g1.Length - 1);
                for (int i = 0; i < g1.Length; i++)
                {
                    g1[i].gameObject.SetActive(false);
                }
                g1[random].gameObject.SetActive(true);

            }
        }
    }
}
