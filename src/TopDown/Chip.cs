/*
 * Bullet that picks its own chip sprite, preloads three chip sounds, and plays one of them at
 * random when destroyed.
 */
using OpenTK;

namespace solleRen.TopDown
{
    class Chip : Bullet
    {
        public Chip(Vector2 start, float direction, float speed) : base(start, direction, speed)
        {
            texture = TextureHandler.GetTexture("Sprites/chip" + My.rand.Next(1, 3).ToString() + ".png");
            AudioHandler.Preload("SoundEffects/chip1.wav");
            AudioHandler.Preload("SoundEffects/chip2.wav");
            AudioHandler.Preload("SoundEffects/chip3.wav");
        }

        public override void Destroy()
        {
            base.Destroy();
            // Next(1, 4) returns 1 to 3, matching the three preloaded files.
            AudioHandler.PlaySoundEffect("SoundEffects/chip" + My.rand.Next(1, 4).ToString() + ".wav");
        }
    }
}
