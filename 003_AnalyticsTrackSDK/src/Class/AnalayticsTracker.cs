/*
 * Writes one row per tracked model into a SQL Server table, with each public property of the model
 * bound to a column and a parameter of the same name. The property-to-column map is filled from
 * the first model passed to Track and reused on later calls. Subclasses can override
 * MapTableFields to change column names. Each Track call opens and closes its own connection.
 */
using AnalyticsTrack.SDK.Model;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AnalyticsTrack.SDK.Class;

public class AnalayticsTracker
{
    private const string DEFAULT_ANALYTICS_TABLENAME = "ANALYTICS_LOG";

    private readonly string connectionString;

    private string tableName;
    protected Dictionary<string, string> TableFieldsName { get; } = new Dictionary<string, string>();

    public AnalayticsTracker(string connectionString, string tableName = DEFAULT_ANALYTICS_TABLENAME)
    {
        ArgumentException.ThrowIfNullOrEmpty(connectionString);

        // Only null falls back to the default table name, while an empty string is kept as given.
        if (tableName is null) tableName = DEFAULT_ANALYTICS_TABLENAME;

        this.connectionString = connectionString;
        this.tableName = tableName;
    }

    public void Track(AnalyticsApiRequestModel model)
    {
        // Keys are property names, used as parameter names, and values are column names, so the
        // map is filled only once.
        if (TableFieldsName.Count() is 0) MapTableFields(model);

        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            try
            {
                connection.Open();
                string fields = String.Join(", ", TableFieldsName.Values.ToList());
                // For properties A and B this gives "INSERT INTO ANALYTICS_LOG (A, B) VALUES
                // (@A,@B)".
                string values = String.Join(",", TableFieldsName.Keys.Select(x => "@" + x).ToList());

                SqlCommand comand = new SqlCommand($"INSERT INTO {tableName} ({fields}) VALUES ({values})", connection);

                foreach (PropertyInfo item in model.GetType().GetProperties())
                {
                    comand.Parameters.AddWithValue(
                        "@" + item.Name,
                        item.GetValue(model) ?? DBNull.Value
                    );
                }

                comand.ExecuteNonQuery();
            }
            finally
            {
                connection.Close();
            }
        }

    }

    /// <summary>
    /// An override may map a key to a different column name, but each key must stay the property
    /// name because parameters are named after properties.
    /// </summary>
    protected virtual void MapTableFields(AnalyticsApiRequestModel model)
    {
        foreach (PropertyInfo item in model.GetType().GetProperties())
        {
            TableFieldsName.Add(item.Name, item.Name);
        }
    }
}
