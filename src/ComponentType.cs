// The component a CustomizeUI colours.
public enum ComponentType
{
    Image,
    Text,
    RawImage,
    SpriteRenderer
}
