/*
 * Reply shape for deleting avatar games: a payload with a message.
 */
namespace DeleteAvatarGames
{
    public class Payload
    {
        public string message;
    }

    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
}
