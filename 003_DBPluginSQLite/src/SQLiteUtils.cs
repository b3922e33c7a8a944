using System.Security.Cryptography;
using System.Text;

using Microsoft.Data.Sqlite;

using ZaldeTia.API.Entity;

namespace DBPlugin.SQLite
{
    /// <summary>Helpers shared by the SQL of SQLiteDataManager.</summary>
    internal static class SQLiteUtils
    {
        /// <summary>Returns a new random salt as text.</summary>
        public static string GenerateSalt()
        {
            byte[] bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>Returns the SHA-256 hash of the UTF-8 text as lowercase hex.</summary>
        public static string EncodeSHA256(string text)
        {
            using var sha = SHA256.Create();
            return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>Adds the conditions of the filters shared by all entities.</summary>
        public static void AddGlobalFilters(SqliteCommand command, Entity.Filters filters, List<string> conditions)
        {
            if (filters.Id is not null)
            {
                conditions.Add("e.id = $globalId");
                command.Parameters.AddWithValue("$globalId", (long)filters.Id.Value);
            }
        }

        public static string CreateWhereClause(List<string> conditions)
        {
            return conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);
        }

        public static string GetSQLiteString(EntityOrder order)
        {
            return order == EntityOrder.DESC ? "DESC" : "ASC";
        }

        /// <summary>Limits the rows to maxResults; zero or less means no limit.</summary>
        public static void AddCountLimit(SqliteCommand command, int maxResults)
        {
            if (maxResults <= 0)
                return;
            command.CommandText += " LIMIT $limit";
            command.Parameters.AddWithValue("$limit", maxResults);
        }

        /// <summary>Returns the entity's id, or the row id just inserted by the command for a new entity.</summary>
        public static EntityId GetEntityIdOrInsertedId(SqliteCommand command, Entity entity)
        {
            if (!entity.IsNew)
                return entity.Id;
            using SqliteCommand idCommand = command.Connection!.CreateCommand();
            idCommand.CommandText = "SELECT last_insert_rowid()";
            return (long)idCommand.ExecuteScalar()!;
        }
    }
}
