/*
 * SQLite row giving, for the special with SpecialId, the Percent compared against a random
 * fraction while the level counter lies within FirstLevel to LastLevel inclusive.
 */
using SQLite;

[Table("SpecialProbability")]
public class SpecialProbability
{
    public SpecialProbability() { }

    [Column("Id"), PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Column("SpecialId")]
    public int SpecialId { get; set; }

    [Column("FirstLevel")]
    public int FirstLevel { get; set; }

    [Column("LastLevel")]
    public int LastLevel { get; set; }

    [Column("Percent")]
    public float Percent { get; set; }
}
