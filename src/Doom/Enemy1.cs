/*
 * An enemy of radius 5 with a randomly chosen sprite. It walks toward the player at 0.5 units per
 * update only while the player is visible. It is drawn as a 15-by-15 quad standing on the floor
 * and turned to face the player.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;

namespace solleRen.Doom
{
    class Enemy1 : Enemy
    {
        static string[] listTextures = { "cod.png", "Destiny.png", "fifa.png" };

        Texture2D texture;

        public Enemy1(Vector2 startPos)
            : base(startPos, 5)
        {
            texture = TextureHandler.GetTexture("Sprites/Enemy/" + listTextures[My.rand.Next(0, listTextures.Length)]);
        }

        public override void Update(Vector2 playerPos, Level level)
        {
            // The velocity is reset each update, so the enemy stands still unless it can see the
            // player. canSee still holds the previous update's result, because base.Update
            // recomputes it afterwards.
            velocity = Vector2.Zero;

            if (canSee)
            {
                velocity = Vector2.Normalize(playerPos - position) * 0.5f;
            }

            base.Update(playerPos, level);
        }

        public override void Draw(Vector2 playerPos)
        {
            base.Draw(playerPos);

            GL.BindTexture(TextureTarget.Texture2D, texture.Id);
            GL.Begin(PrimitiveType.Quads);

            Vector2 difference = playerPos - this.position;
            difference.Normalize();
            difference = new Vector2(-difference.Y, difference.X);

            // The width cancels, giving a half-width of 7.5 and a 15-unit-wide quad, matching its
            // height from 0 to 15.
            difference *= (15f/texture.Width) * texture.Width / 2;

            Vector2 m = this.position + difference;
            GL.TexCoord2(0, 0); 
            GL.Vertex3(m.X, 15, m.Y);
            m = this.position - difference;
            GL.TexCoord2(1, 0);
            GL.Vertex3(m.X, 15, m.Y);
            m = this.position - difference;
            GL.TexCoord2(1, 1);
            GL.Vertex3(m.X, 0, m.Y);
            m = this.position + difference;
            GL.TexCoord2(0, 1);
            GL.Vertex3(m.X, 0, m.Y);

            GL.End();
        }
    }
}
