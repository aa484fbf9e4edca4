/*
 * Holds query results as an ordered list of column names plus rows that map each column name to
 * its value.
 */
using System.Collections.Generic;
using UnityORM;

public class DataRow : Dictionary<string, object>
{
    public DataRow()
    {
    }

    /// <summary>
    /// Hides the dictionary indexer: reading an absent column gives null instead of throwing, and
    /// writing adds or replaces. This applies only when the row is typed as DataRow.
    /// </summary>
    public new object this[string column]
    {
        get
        {
            if (base.ContainsKey(column))
            {
                return base[column];
            }

            return null;
        }
        set
        {
            if (base.ContainsKey(column))
            {
                base[column] = value;
            }
            else
            {
                base.Add(column, value);
            }
        }
    }
}

public class DataTable
{
    public DataTable()
    {
        this.Columns = new List<string>();
        this.Rows = new List<DataRow>();
    }

    public List<string> Columns { get; set; }

    public List<DataRow> Rows { get; set; }

    public DataRow this[int row]
    {
        get
        {
            return this.Rows[row];
        }
    }

    public void AddRow(object[] values)
    {
        // Values map to Columns by position, and if two columns share a name, the later value wins
        // in the row.
        if (values.Length != this.Columns.Count)
        {
            throw new System.IndexOutOfRangeException("The number of values in the row must match the number of column");
        }

        DataRow row = new DataRow();
        for (int i = 0; i < values.Length; i++)
        {
            row[this.Columns[i]] = values[i];
        }

        this.Rows.Add(row);
    }
}
