using OpenTK;
using System.Drawing.Imaging;

namespace solleRen.TopDown
{
    partial class Menemy
    {
        /// <summary>
        /// Leaves radius, health and texture unset; a subclass using it must set them.
        /// </summary>
        public Menemy(TopDownClient client, Vector2 startPos)
        {
            this.client = client;

            position = startPos;
            velocity = Vector2.Zero;

            alive = true;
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
    }
}
