/*
 * Reply shape whose payload carries a username and an integer price.
 */
namespace GetAvatarUsernameResponse
{
    
    public class Payload
    {
        public string username;
        public int price;
    }
    
    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
}
