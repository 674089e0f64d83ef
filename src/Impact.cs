using UnityEngine;

/// <summary>
/// Leaves a visual mark that removes itself 4 seconds after it starts.
/// </summary>
public class Impact : MonoBehaviour
{
    private const float STAY_ALIVE = 4f;
    public float timer;
    // Start is called before the first frame update
    void Start()
    {
        timer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer > STAY_ALIVE)
        {
            Destroy(gameObject);
        }
    }
}
