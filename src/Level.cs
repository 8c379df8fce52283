using SQLite;

/// <summary>
/// One level of the map with its difficulty and the best record kept for it; UnlockState holds the
/// stars earned, zero until the level is completed.
/// </summary>
[Table("Levels")]
public class Level
{
    public Level() { }

    [Column("Id"), PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Column("FallSpeed")]
    public float FallSpeed { get; set; }

    [Column("IntervalSeconds")]
    public float IntervalSeconds { get; set; }

    [Column("WordsCount")]
    public int WordsCount { get; set; }

    [Column("UnlockState")]
    public int UnlockState { get; set; }

    [Column("WordsPerMin")]
    public float WordsPerMin { get; set; }

    [Column("LettersPerMin")]
    public float LettersPerMin { get; set; }

    [Column("WordsPopped")]
    public int WordsPopped { get; set; }

    [Column("WordsMissed")]
    public int WordsMissed { get; set; }

    [Column("LettersPopped")]
    public int LettersPopped { get; set; }

    [Column("LettersMissed")]
    public int LettersMissed { get; set; }

    [Column("GameplayTime")]
    public float GameplayTime { get; set; }
}

/// <summary>
/// The time-trial level, kept in a table of its own so it never shows on the map.
/// </summary>
[Table("TrialLevel")]
public class TrialLevel : Level
{
}
