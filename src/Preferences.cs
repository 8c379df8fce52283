/*
 * SQLite row holding game settings and difficulty tuning, read and written through the data
 * context by both controllers.
 */
using System;
using SQLite;
using UnityEngine;

[Table("Preferences")]
public class Preferences
{
    public Preferences() { }

    [Column("Id"), PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    /// <summary>
    /// Starting and full life count for a round.
    /// </summary>
    [Column("LifesCount")]
    public int LifesCount { get; set; }

    [Column("WordsIncrement")]
    public int WordsIncrement { get; set; }

    /// <summary>
    /// Multiplies fall speed from one level or difficulty step to the next.
    /// </summary>
    [Column("FallSpeedModifier")]
    public float FallSpeedModifier { get; set; }

    /// <summary>
    /// Divides the spawn interval at each level or difficulty step.
    /// </summary>
    [Column("IntervalModifier")]
    public float IntervalModifier { get; set; }

    [Column("InitFallSpeed")]
    public float InitFallSpeed { get; set; }

    [Column("InitInterval")]
    public float InitInterval { get; set; }

    [Column("InitWordsCount")]
    public int InitWordsCount { get; set; }

    /// <summary>
    /// When a level or step would pass either MaxFallSpeed or MinInterval, both values are set to
    /// these limits together.
    /// </summary>
    [Column("MaxFallSpeed")]
    public float MaxFallSpeed { get; set; }

    [Column("MinInterval")]
    public float MinInterval { get; set; }

    [Column("Sound")]
    public bool Sound { get; set; }

    [Column("Music")]
    public bool Music { get; set; }

    [Column("Voice")]
    public bool Voice { get; set; }

    [Column("CurrentLanguage")]
    public SystemLanguage CurrentLanguage { get; set; }

    [Column("NoAds")]
    public bool NoAds { get; set; }

    [Column("Version")]
    public string Version { get; set; }
}
