/*
 * Keeps one game object name as a constant, so every use shares the exact spelling with its
 * spaces.
 */
namespace M4A1Mod.Survivors.M4A1.Content
{
    class GameObjectName
    {
        public const string MinigunBarrel = "Minigun Barrel";
    }
}
