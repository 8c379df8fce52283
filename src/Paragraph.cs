/*
 * SQLite row for a text in one language, used for levels whose Id lies within FromLevel to ToLevel
 * inclusive; the game splits Text on spaces into words.
 */
using SQLite;
using UnityEngine;

[Table("Paragraphs")]
public class Paragraph
{
    public Paragraph() { }

    [Column("Id"), PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Column("Language")]
    public SystemLanguage Language { get; set; }

    [Column("FromLevel")]
    public int FromLevel { get; set; }

    [Column("ToLevel")]
    public int ToLevel { get; set; }

    [Column("Text")]
    public string Text { get; set; }
}
