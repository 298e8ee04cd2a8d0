/*
 * Reply shapes for deleting an account from this game or from all games; both namespaces use the
 * same message-only payload under the same type names.
 */
namespace DeleteAccountResponse.ThisGame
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

namespace DeleteAccountResponse.AllGames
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
