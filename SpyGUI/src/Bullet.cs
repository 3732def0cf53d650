/*
 * Moves a projectile in the XZ plane each physics step and turns it to face its travel direction.
 * Direction.x maps to world x and Direction.y to world z. On its first collision it takes Damage
 * off a Character it hits, tells that character who fired it, and then destroys itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public Character Owner { get; set; }

    public float Speed = 5f;

    public float Damage = 25f;

    public Vector2 Direction { get; set; }

    void Awake()
    {
        transform.position = transform.position + new Vector3(Direction.x, 0, Direction.y) * Speed * Time.fixedDeltaTime;
        // The angle is negated because a positive turn about the up axis carries +x toward -z,
        // while Direction.y maps to +z. For example, Direction (1,1) gives atan2 = 45°, so the
        // bullet turns -45°.
        transform.rotation = Quaternion.AngleAxis(-Mathf.Atan2(Direction.y, Direction.x) * Mathf.Rad2Deg, transform.up);
    }

    void FixedUpdate()
    {
        transform.position = transform.position + new Vector3(Direction.x, 0, Direction.y) * Speed * Time.fixedDeltaTime;
        transform.rotation = Quaternion.AngleAxis(-Mathf.Atan2(Direction.y, Direction.x) * Mathf.Rad2Deg, transform.up);
    }

    void OnCollisionEnter(Collision collision)
    {
        Character character = collision.collider.GetComponent<Character>();
        if(character != null)
        {
            // Health is lowered before the message is sent, so an OnDamageReceived handler already
            // sees the reduced value.
            character.CurrentHealth -= Damage;
            character.SendMessage("OnDamageReceived", Owner, SendMessageOptions.DontRequireReceiver);
        }

        // Runs whether or not a Character was hit, so any collision ends the bullet.
        Destroy(gameObject);
    }
}
