/*
 * Loads a folder of sprites into a frame-by-direction grid and returns the sprite for a direction
 * and frame. GetSprite maps an 8-way direction onto however many directions were loaded.
 */
using System;
using UnityEngine;

namespace Movement
{
    public readonly struct CustomAnimation
    {
        public readonly int NbFrames;
        public readonly int NbDirections;


        private readonly Sprite[,] _sprites;

        public readonly float FrameDuration;
        
        private bool HasAllDirections => NbDirections == 8;

        public CustomAnimation(int nbDirections, String path, float speed) {
            switch (nbDirections) {
                case 2:
                case 4:
                case 8:
                    var spritesList = Resources.LoadAll<Sprite>(path);

                    if (nbDirections == 2) {
                        // With 2 directions every loaded sprite is a frame, kept in one column
                        // that GetSprite uses for any direction.
                        NbFrames = spritesList.Length;
                        NbDirections = nbDirections;
                        _sprites = new Sprite[NbFrames, 1];

                        for (var frame = 0; frame < NbFrames; frame++)
                            _sprites[frame, 0] = spritesList[frame];
                    }
                    else {
                        if (spritesList.Length % nbDirections != 0)
                            throw new UnityException("The number of sprites must be a multiple of the number of directions");

                        NbFrames = spritesList.Length / nbDirections;
                        NbDirections = nbDirections;
                        _sprites = new Sprite[NbFrames, NbDirections];

                        for (var frame = 0; frame < NbFrames; frame++)
                            for (var direction = 0; direction < NbDirections; direction++)
                                _sprites[frame, direction] = spritesList[frame + direction * NbFrames];
                    }

                    // A full cycle lasts 1/speed seconds: speed 2 with 4 frames gives 0.125 s per
                    // frame.
                    FrameDuration = 1f / (speed * NbFrames);
                    break;
                default:
                    throw new UnityException("The number of directions must be 4 or 8");
            }
        }

        public Sprite GetSprite(int direction, int frame) {
            if (NbDirections == 2)
                return _sprites[frame, 0];

            if (!HasAllDirections) {
                // With 4 directions, odd directions snap to 2 below 4 and to 6 otherwise, then
                // halve: 3 becomes 1, 5 and 6 become 3, and 0 stays 0.
                if (direction % 2 == 1)
                    direction = direction < 4 ? 2 : 6;
                direction /= 2;
            }

            return _sprites[frame, direction];
        }
    }
}
