/*
 * Runs an enemy's life on the physics step: it chases the player, is pushed back briefly when hit,
 * and once its health is spent it shows a corpse for two seconds before replacing itself with a
 * baby mushroom. The Hurt overloads set knockback state that FixedUpdate consumes. Die sets
 * isDead, which switches FixedUpdate from chasing to the corpse countdown. Awake needs child
 * objects named Alive and Dead.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public const float MOVE_SPEED = 1.2f;
    public const float KNOCKBACK_TIME = 0.1f;
    [Header("Editor-Assigned In Scene")]
    public AudioSource hitSound;
    public AudioSource dieSound;
    [Header("Editor-Assigned Resources")]
    public GameObject babyPrefab;

    [Header("Internally assigned")]
    public GameObject aliveSpriteObj;
    public GameObject deadSpriteObj;
    public int direction;

    public int health;

    public float knockbackSpeed;
    public float knockbackTimer;
    public Vector3 knockbackDirection;

    public SpriteRenderer spriteRenderer;

    public Color hurtColor;
    public Color normalColor;

    public bool beingKnockedBack;

    public bool isDead;
    public float deadTimer;

    public SpriteAnimation spriteAnimation;

    public Rigidbody2D rigidBody;
    public CircleCollider2D coll;

    private void Awake()
    {
        aliveSpriteObj = transform.Find("Alive").gameObject;
        deadSpriteObj = transform.Find("Dead").gameObject;
        direction = 1;
        hurtColor = new Color(1, 0, 0);
        normalColor = new Color(1, 1, 1);
        spriteAnimation = aliveSpriteObj.GetComponent<SpriteAnimation>();
        spriteRenderer = aliveSpriteObj.GetComponent<SpriteRenderer>();
        rigidBody = GetComponent<Rigidbody2D>();
        coll = GetComponent<CircleCollider2D>();
    }
    void Start()
    {
        health = 10;
        knockbackTimer = 0;
        knockbackDirection = new Vector3(0, 0, 0);
        beingKnockedBack = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step. The 0.1 s knockback therefore
        // pushes about 0.2 units at speed 2 and about 1 unit at speed 10.
        knockbackTimer -= Time.deltaTime;
        if (knockbackTimer > 0)
        {
            transform.position += knockbackSpeed * Time.deltaTime * knockbackDirection;
        }
        else
        {
            if (!isDead)
            {
                if (beingKnockedBack)
                {
                    spriteRenderer.color = normalColor;
                    beingKnockedBack = false;
                }
                // Health is only checked once knockback ends, so a lethal hit still plays out its
                // push before Die runs, and the chase below still runs in that same step.
                if (health <= 0 && !isDead)
                {
                    Die();
                }
                Vector3 dir = (Game.Instance.PlayerPos() - transform.position).normalized;
                transform.position += MOVE_SPEED * Time.deltaTime * dir;
                // A player to the left gives dir.x < 0, which calls ChangeDirection(1) and sets an
                // x scale of -1, mirroring the alive sprite.
                if (dir.x < 0)
                {
                    ChangeDirection(1);
                }
                else
                {
                    ChangeDirection(-1);
                }
            }
        }

        if (isDead)
        {
            deadTimer += Time.deltaTime;
            if (deadTimer > 2)
            {
                // deadTimer counts up from Die, so the baby appears just over 2 s after death.
                // Disabling the component keeps this block from repeating before Destroy
                // completes.
                Instantiate(babyPrefab, transform.position, Quaternion.identity);
                Destroy(gameObject);
                enabled = false;
            }
        }
    }

    public void ChangeDirection(int newDirection)
    {
        aliveSpriteObj.transform.localScale = new Vector3(-newDirection, 1, 1);
    }

    public void Hurt(Projectile projectile)
    {
        health -= projectile.damage;
        Game.Instance.SpawnDamageText(projectile.damage, projectile.transform.position);
        knockbackDirection = projectile.dir;
        knockbackTimer = KNOCKBACK_TIME;
        knockbackSpeed = 2;
        hitSound.Play();
        spriteRenderer.color = hurtColor;
        beingKnockedBack = true;
    }

    public void Hurt(BabyMushroom babyMushroom)
    {
        health -= babyMushroom.damage;
        Game.Instance.SpawnDamageText(babyMushroom.damage, babyMushroom.transform.position);
        // The projectile overload pushes along the spore's heading at speed 2, while this one
        // pushes straight away from the player at speed 10.
        knockbackDirection = (transform.position - Game.Instance.PlayerPos()).normalized;
        knockbackTimer = KNOCKBACK_TIME;
        knockbackSpeed = 10;
        hitSound.Play();
        spriteRenderer.color = hurtColor;
        beingKnockedBack = true;
    }
    public void Die()
    {
        isDead = true;
        dieSound.Play();
        spriteAnimation.isActive = false;
        // Turning off physics and the collider stops further contacts from reaching the projectile
        // and mushroom handlers.
        rigidBody.simulated = false;
        coll.enabled = false;
        aliveSpriteObj.SetActive(false);
        deadSpriteObj.SetActive(true);
    }
}
