using UnityEngine;

public class Bullet : MonoBehaviour {
    public float Speed = 10;

    /// <summary>
    /// Sends the bullet along x, direction 1 to the right and -1 to the left.
    /// </summary>
    public void Fire(float direction)
    {
        GetComponent<Rigidbody2D>().velocity = new Vector2(direction * Speed, 0);
    }
    /// <summary>
    /// An enemy that is hit is killed by the player; the bullet is destroyed on any collision.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        MovingEnemy enemy = collision.gameObject.GetComponent<MovingEnemy>();
        if (enemy != null)
        {
            PlayerController.Instance.KillEnemy(enemy);
        }
        Destroy(gameObject);
    }
}
