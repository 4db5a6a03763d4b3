/*
 * Bullet with the cash sprite in place of the base chip texture; destroying it only marks it dead,
 * with no sound.
 */
using OpenTK;

namespace solleRen.TopDown
{
    class Money : Bullet
    {
        public Money(Vector2 start, float direction, float speed) : base(start, direction, speed)
        {
            texture = TextureHandler.GetTexture("Sprites/cash.png");
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
