/// <summary>
/// The parts of the character that have skins; each is one page of the character menu.
/// </summary>
public enum SkinCharacterPartType {
    Head,
    Body,
    Legs
}
