/*
 * Provides the scene-wide singleton that other scripts reach through Instance to read the player's
 * position and to spawn floating damage numbers. Awake keeps only the first instance, so a later
 * Game leaves Instance pointing at the earlier one.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
    [Header("Editor-Assigned In Scene")]
    public GameObject player;
    public GameObject[] spawners;

    [Header("Editor-Assigned Resources")]
    public GameObject gameTextPrefab;

    [Header("Internally Assigned")]
    public Player playerBehaviour;


    public static Game Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        playerBehaviour = player.GetComponent<Player>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public Vector3 PlayerPos()
    {
        return player.transform.position;
    }

    public void SpawnDamageText(int damageAmount, Vector3 position)
    {
        GameObject gameText = Instantiate(gameTextPrefab, position, Quaternion.identity);
        Color color = new Color(0.7f, 0.7f, 0.7f);


        // Hits above 25 show red and others grey, so damage 30 shows red and damage 1 shows grey.
        if (damageAmount > 25)
        {
            color = new Color(1, 0, 0);
        }
        gameText.GetComponent<GameText>().SetText("" + damageAmount, color);
    }

}
