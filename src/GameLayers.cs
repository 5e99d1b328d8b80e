/// <summary>
/// A closed set of layer constants, each pairing a layer number with its name. The private
/// constructor means no other instances can exist beyond the static fields declared here.
/// </summary>
public sealed class GameLayers
{
    public static readonly GameLayers Character = new GameLayers(8, "Character");
    public static readonly GameLayers HitBox = new GameLayers(9, "HitBox");
    public static readonly GameLayers Weapon = new GameLayers(10, "Weapon");
    public static readonly GameLayers Bullet = new GameLayers(11, "Bullet");
    public static readonly GameLayers Tree = new GameLayers(12, "Tree");
    public static readonly GameLayers Box = new GameLayers(13, "Box");
    public static readonly GameLayers Wall = new GameLayers(16, "Wall");
    public static readonly GameLayers Hiding = new GameLayers(17, "Hiding");
    public static readonly GameLayers LaserBeam = new GameLayers(18, "LaserBeam");

    private readonly string name;
    private readonly int value;


    GameLayers(int value, string name)
    {
        this.name = name;
        this.value = value;
    }

    /// <summary>
    /// The raw layer index, not a bit mask; the mask form is 1 shifted left by it, so Wall's 16
    /// becomes 65536.
    /// </summary>
    public int Value
    {
        get { return value; }
    }

    /// <summary>
    /// Returns the name, so a layer appears by name in logs and string concatenation.
    /// </summary>
    public override string ToString()
    {
        return name;
    }
}
