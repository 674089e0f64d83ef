/*
 * Moves the player from the input axes on each physics step, keeps a crosshair on the mouse, and
 * fires automatically on a cooldown. Each shot spawns a burst of projectiles all aimed at the
 * crosshair, and the spread comes from the projectiles' own jitter. Start computes moveSpeed
 * through RefreshStats.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public const float MOVE_SPEED_BASE = 2.5f;
    public const float MAX_HEALTH_BASE = 100.2f;
    public const float ATTACK_COOLDOWN_BASE = 1.4f;
    public const int ATTACK_DAMAGE_BASE = 30;
    public const int SPORES_PER_SHOT = 30;
    public const float PICKUP_RANGE_BASE = 1;
    public const float KNOCKBACK_BASE = 1;

    [Header("Editor-Assigned In Scene")]
    public AudioSource hurtSound;
    public AudioSource shootSound;
    public GameObject crosshair;

    [Header("Editor-Assigned Resources")]
    public GameObject bulletPrefab;

    [Header("Internally assigned")]

    public Vector3 velocity;

    public float moveSpeed;



    public float attackCooldown;
    public float currentAttackTime;


    public float moveSpeedBonus;
    private void Start()
    {
        RefreshStats();
    }

    private void FixedUpdate()
    {
        UpdateMovement();
    }
    void Update()
    {

        crosshair.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        UpdateShoot();
    }

    void UpdateMovement()
    {
        velocity.x = Input.GetAxis("Horizontal");
        velocity.y = Input.GetAxis("Vertical");

        // The axes are not normalized, so diagonal movement is about 1.41 times faster: 2.5 × 1.41
        // gives about 3.5 units per second.
        transform.position += moveSpeed * Time.deltaTime * velocity;
    }

    void Attack()
    {
        // Attack
        Vector3 dir = (new Vector3(crosshair.transform.position.x, crosshair.transform.position.y, transform.position.z) - transform.position).normalized;
        shootSound.Play();
        for (int i = 0; i < SPORES_PER_SHOT; i++)
        {
            GameObject bullet = Instantiate(bulletPrefab, transform.position, Quaternion.identity);
            // The integer form of Random.Range excludes its maximum, so each spore deals 1 damage
            // and moves at speed 2.
            bullet.GetComponent<Projectile>().Spawn(gameObject, Random.Range(1, 2), dir, 2);
        }

    }

    void UpdateShoot()
    {
        currentAttackTime -= Time.deltaTime;
        // currentAttackTime starts at 0, so the first shot fires on the first frame and later
        // shots follow every 1.4 s.
        if (currentAttackTime < 0)
        {
            currentAttackTime = attackCooldown;
            Attack();
        }
    }

    void RefreshStats()
    {
        moveSpeed = MOVE_SPEED_BASE + moveSpeedBonus;
        attackCooldown = ATTACK_COOLDOWN_BASE;
    }
}
