/*
 * Chases the player every frame. When it touches a live enemy, through either a collision or a
 * trigger, it spawns a randomly rotated impact effect, removes itself and passes itself to the
 * enemy's Hurt, which reads its damage and position.
 */
using UnityEngine;

public class BabyMushroom : MonoBehaviour
{

    public const float MOVE_SPEED = 2.7f;
    public GameObject impactPrefab;
    public int damage;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 dir = (Game.Instance.PlayerPos() - transform.position).normalized;
        transform.position += MOVE_SPEED * Time.deltaTime * dir;
    }
    private void Die()
    {
        Instantiate(impactPrefab, transform.position, Quaternion.Euler(0, 0, Random.Range(0f, 360f)));
        Destroy(gameObject);
        // Disabling here makes the enabled checks in both contact handlers reject further contacts
        // in the same frame, because Destroy only takes effect at the end of it.
        enabled = false;
    }
    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Enemy"))
        {
            Enemy enemy = other.gameObject.GetComponent<Enemy>();
            if (enemy != null)
            {
                if (!enemy.isDead && enabled)
                {
                    this.Die();
                    enemy.Hurt(this);
                }
            }
        }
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
                    this.Die();
                    enemy.Hurt(this);
                }
            }
        }
    }
}
