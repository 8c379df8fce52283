/*
 * SQLite row of tuning for one special type; the two [Ignore] members are kept only in memory and
 * are not stored.
 */
using System;
using System.Collections.Generic;
using SQLite;
using UnityEngine;

[Table("SpecialParameters")]
public class SpecialParameters
{
    public SpecialParameters() { }

    [Column("Id"), PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Column("Type")]
    public SpecialType Type { get; set; }

    [Column("TimeInterval")]
    public float TimeInterval { get; set; }

    [Column("Duration")]
    public float Duration { get; set; }

    [Column("FallSpeed")]
    public float FallSpeed { get; set; }

    [Column("Threshold")]
    public int Threshold { get; set; }

    /// <summary>
    /// Time of the last check in CanGenerateSpecial; zero or less means the timer has not started.
    /// </summary>
    [Ignore]
    public float LastCallTime { get; set; }

    [Ignore]
    public List<SpecialProbability> Probabilities { get; set; }
}
