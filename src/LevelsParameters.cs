using SQLite;

/// <summary>
/// The longest word offered to levels whose Id lies within FromLevel..ToLevel inclusive.
/// </summary>
[Table("LevelsParameters")]
public class LevelsParameters
{
    public LevelsParameters() { }

    [Column("Id"), PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Column("FromLevel")]
    public int FromLevel { get; set; }

    [Column("ToLevel")]
    public int ToLevel { get; set; }

    [Column("MaxWordLenght")]
    public int MaxWordLength { get; set; }
}
