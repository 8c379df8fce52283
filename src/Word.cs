/*
 * SQLite row for one typeable word in a language; CanType is marked [Ignore], so it lives only in
 * memory.
 */
using SQLite;
using UnityEngine;

[Table("Word")]
public class Word
{
    public Word() { }

    [Column("Id"), PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Column("Language")]
    public SystemLanguage Language { get; set; }

    [Column("Text")]
    public string Text { get; set; }

    [Ignore]
    public bool CanType { get; set; }
}
