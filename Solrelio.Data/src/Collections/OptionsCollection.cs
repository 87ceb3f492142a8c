/*
 * Stores named options as rows of the Option table on the data service's connection, with no
 * in-memory cache, so every read, write and enumeration goes to the database. Each operation first
 * creates the table if it is absent. Values are written through an upsert keyed on Key, and the
 * extension methods add typed string, number and date access over the object-valued indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Solrelio.Data.Common.Models.Internal;
using Solrelio.Data.Extensions;
using Solrelio.Data.Services;
using ServiceStack.OrmLite;

namespace Solrelio.Data.Collections
{
    public class OptionsCollection : IEnumerable<Option>
    {
        #region Constructor
        public OptionsCollection(IDataService dataService)
        {
            _dataService = dataService;
        }
        #endregion

        #region Fields

        private readonly IDataService _dataService;

        /// <summary>
        /// Reading uses object as the type, so it returns whatever Value holds, or null when no row
        /// has the key.
        /// </summary>
        public object this[string key]
        {
            get => this.GetValue<object>(key);
            set => this.SetValue(key, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns defaultValue when no row has the key or when Value is not a T, e.g.
        /// GetValue&lt;string&gt; on a non-string Value.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue = default(T)) where T : class
        {
            var option = this.GetOption(key);
            return option?.Value as T ?? defaultValue;
        }

        public void SetValue(string key, object value)
        {
            // A fresh Option is built on each call; the upsert matches it against any existing row
            // with the same key.
            var option = new Option(key, null) { Value = value };
            this.SetOption(key, option);
        }

        public bool HasValue(string key)
        {
            // Checks only that a row exists, not what its Value holds.
            var option = this.GetOption(key);

            return option != null;
        }

        public void RemoveOption(string key)
        {
            EnsureOptionsTableExists(_dataService.Connection);
            _dataService.Connection.Delete<Option>(o => o.Key == key);
        }

        protected Option GetOption(string key)
        {
            EnsureOptionsTableExists(_dataService.Connection);
            return _dataService.Connection.Single<Option>(o => o.Key == key);
        }

        protected void SetOption(string key, Option option)
        {
            EnsureOptionsTableExists(_dataService.Connection);
            // A false result from the upsert becomes a DataServiceException naming the key.
            if (!_dataService.Connection.InsertOrUpdateExisting(option, o => o.Key == key))
            {
                throw new DataServiceException($"Unable to store option '{key}'.");
            }
        }

        protected void EnsureOptionsTableExists(IDbConnection db)
        {
            db.CreateTableIfNotExists<Option>();
        }

        #endregion

        #region IEnumerable<Option> Implementation

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public IEnumerator<Option> GetEnumerator()
        {
            EnsureOptionsTableExists(_dataService.Connection);
            // SelectLazy yields rows as the caller advances the enumerator, so the connection is
            // in use for the whole iteration.
            return _dataService.Connection.SelectLazy<Option>().GetEnumerator();
        }

        #endregion
    }

    public static class OptionsCollectionExtensions
    {
        public static string GetStringValue(this OptionsCollection options, string key, string defaultValue = default(string))
        {
            return options[key] as string ?? defaultValue;
        }

        public static void SetStringValue(this OptionsCollection options, string key, string value)
        {
            options[key] = value;
        }

        public static int? GetIntValue(this OptionsCollection options, string key, int? defaultValue = default(int?))
        {
            // The number and date getters parse only when the stored value comes back as a string;
            // any other type, a missing key or unparsable text gives defaultValue, e.g. "42"
            // yields 42 and "4x2" yields defaultValue.
            return (Int32.TryParse(options[key] as string, out int value) == false) ? defaultValue : value;
        }

        public static void SetIntValue(this OptionsCollection options, string key, int? value)
        {
            options[key] = value;
        }

        public static long? GetLongValue(this OptionsCollection options, string key, long? defaultValue = default(long?))
        {
            return (Int64.TryParse(options[key] as string, out long value) == false) ? defaultValue : value;
        }

        public static void SetLongValue(this OptionsCollection options, string key, long? value)
        {
            options[key] = value;
        }

        public static DateTime? GetDateTimeValue(this OptionsCollection options, string key, DateTime? defaultValue = default(DateTime?))
        {
            // DateTime.TryParse follows the current culture, so text written under one culture may
            // fail to parse under another.
            return (DateTime.TryParse(options[key] as string, out DateTime value) == false) ? defaultValue : value;
        }

        public static void SetDateTimeValue(this OptionsCollection options, string key, DateTime? value)
        {
            options[key] = value;
        }
    }
}
