using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SQLite;
using UnityEngine;

/// <summary>
/// The game's SQLite database in the persistent data folder. A new database gets its tables and is
/// filled from the data file that ships with the game.
/// </summary>
public class DataContext : SQLiteConnection
{
    private static readonly string databaseName = "wordpop.db";
    private static readonly string dataFileName = "data.txt";

    public DataContext() : base(Path.Combine(Application.persistentDataPath, databaseName))
    {
        if (GetTableInfo("Preferences").Count == 0)
        {
            foreach (Type table in new[] { typeof(Preferences), typeof(Level), typeof(TrialLevel), typeof(Word), typeof(Paragraph),
                                           typeof(LevelsParameters), typeof(SpecialParameters), typeof(SpecialProbability) })
            {
                CreateTable(table);
            }

            FillFromDataFile();
        }
    }

    public Preferences Preferences
    {
        get { return Table<Preferences>().First(); }
    }

    public List<Level> Levels
    {
        get { return Table<Level>().OrderBy(l => l.Id).ToList(); }
    }

    public Level TrialLevel
    {
        get { return Table<TrialLevel>().First(); }
    }

    public List<Paragraph> Paragraphs
    {
        get { return Table<Paragraph>().ToList(); }
    }

    public List<LevelsParameters> LevelsParameters
    {
        get { return Table<LevelsParameters>().ToList(); }
    }

    public List<Word> Words
    {
        get { return Table<Word>().ToList(); }
    }

    public Dictionary<SpecialType, SpecialParameters> SpecialParameters
    {
        get
        {
            List<SpecialProbability> probabilities = Table<SpecialProbability>().ToList();
            Dictionary<SpecialType, SpecialParameters> parameters = Table<SpecialParameters>().ToDictionary(p => p.Type);

            foreach (SpecialParameters p in parameters.Values)
            {
                p.Probabilities = probabilities.Where(sp => sp.SpecialId == p.Id).ToList();
            }

            return parameters;
        }
    }

    /// <summary>
    /// The data file holds sections: a line "[ClassName]", a line naming the columns, then one row
    /// a line, fields separated by '|'.
    /// </summary>
    private void FillFromDataFile()
    {
        Type type = null;
        string[] columns = null;
        var rows = new List<object>();

        foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, dataFileName)))
        {
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }

            if (line.StartsWith("["))
            {
                type = GetType().Assembly.GetType(line.Trim('[', ']'));
                columns = null;
            }
            else if (columns == null)
            {
                columns = line.Split('|');
            }
            else
            {
                object row = Activator.CreateInstance(type);
                string[] values = line.Split('|');

                for (int i = 0; i < columns.Length; i++)
                {
                    var property = type.GetProperty(columns[i]);
                    property.SetValue(row, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, values[i])
                                                                        : Convert.ChangeType(values[i], property.PropertyType, CultureInfo.InvariantCulture));
                }

                rows.Add(row);
            }
        }

        RunInTransaction(() =>
        {
            foreach (object row in rows)
            {
                Insert(row);
            }
        });
    }
}
