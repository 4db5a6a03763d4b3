using OpenTK;
using System.Drawing.Imaging;

namespace solleRen.TopDown
{
    /// <summary>
    /// Base enemy; does nothing on Update or Draw. Subclasses must set radius and health, which
    /// start at zero.
    /// </summary>
    class Menemy
    {
        public TopDownClient client;

        public Vector2 position;
        public Vector2 velocity;
        public float radius;
        public float health;

        public bool alive;

        public Circle ColCircle { get { return new Circle(position, radius); } }

        public Menemy(TopDownClient client, Vector2 startPos)
        {
            this.client = client;

            position = startPos;
            velocity = Vector2.Zero;

            alive = true;
        }

        public virtual void Update(Vector2 playerPos, Level level)
        {
        }

        public virtual void Hurt(float amount)
        {
            health -= amount;

            // At zero or below the enemy is only flagged dead; the client removes it from the list
            // on its next Update.
            if(health <= 0)
            {
                Die();
            }
        }

        public virtual void Die()
        {
            alive = false;
        }

        public virtual void Draw(Vector2 playerPos)
        {
        }
    }
}
