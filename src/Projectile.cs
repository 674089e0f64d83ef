/*
 * Moves along the heading given by Spawn, which must follow Instantiate to set the damage, owner,
 * heading and speed. After 3.5 s, or on touching a live enemy, it leaves an impact effect and
 * destroys itself.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public const float ALIVE_TIME = 3.5f;
    public GameObject impactPrefab;

    public bool faceDir;
    public Vector3 dir;
    public float speed;
    public int damage;
    public GameObject owner;
    public float timer;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The heading drifts by up to 0.075 per axis each frame and is never renormalized, so the
        // spores of one shot fan out and vary in speed.
        dir.x += Random.Range(-0.075f, 0.075f);
        dir.y += Random.Range(-0.075f, 0.075f);

        transform.position += speed * Time.deltaTime * dir;
        timer += Time.deltaTime;
        if (timer > ALIVE_TIME)
        {
            Die();
        }
    }

    public void Spawn(GameObject owner, int damage, Vector3 dir, float speed)
    {
        this.damage = damage;
        this.owner = owner;
        this.dir = dir;
        this.speed = speed;
    }

    private void Die()
    {
        Instantiate(impactPrefab, transform.position, Quaternion.Euler(0, 0, Random.Range(0f, 360f)));
        Destroy(gameObject);
        enabled = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {

        if (other.CompareTag("Enemy"))
        {
            Enemy enemy = other.GetComponent<Enemy>();
            if (enemy != null)
            {
                if (!enemy.isDead && enabled)
                {
                    // Hurt reads this projectile's damage, position and heading after Die. This
                    // works because Destroy is deferred to the end of the frame.
                    this.Die();
                    enemy.Hurt(this);
                }
            }
        }


    }
}
