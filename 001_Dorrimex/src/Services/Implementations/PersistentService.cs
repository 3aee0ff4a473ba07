/*
 * Keeps string-keyed values in a concurrent in-memory dictionary and mirrors it to a UTF-8 JSON
 * file at a path given to the constructor. The constructor loads the file once. A missing or
 * unreadable file is recorded in two flags, which make reads report FileNotFound or Fatal until a
 * value is set. Each successful set, and each delete of a present key, rewrites the whole file
 * through Save. Save deletes the file instead of writing it when no entry holds data. File access
 * in Load, Save and Clear goes through one static lock shared by every instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dorrimex.Framework.Logging;
using Dorrimex.Services.Interfaces;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Dorrimex.Services.Implementations
{

    internal sealed class PersistentService : IPersistentService
    {

        /// <summary>
        /// Because it is static, instances pointing at different files still wait on each other; it
        /// guards file access only, not _store.
        /// </summary>
        private static readonly object SyncObject = new object();

        private readonly ILogger _logger;
        private bool _fileNotFound;
        private bool _isLoadingFailed;
        /// <summary>
        /// Load replaces it wholesale, so entries read from the file take the form Json.NET gives
        /// object values (JObject, JArray or a primitive such as long), while entries set later
        /// hold the caller's own values.
        /// </summary>
        private ConcurrentDictionary<string, object> _store = new ConcurrentDictionary<string, object>();


        public PersistentService( ILogger logger
                                , [NotNull] string persistentFilePath )
        {
            _logger = logger;
            PersistentFilePath = persistentFilePath;
            // Loading here means the flags are already decided when GetValue is first called.
            Load();
        }


        #region IPersistentService implementation

        public string PersistentFilePath
        {
            get;
        }


        public bool ContainsKey( string key )
        {
            return _store.ContainsKey( key );
        }


        public bool DeleteValue( string key )
        {
            object value;
            // Save runs only when the key was present, so deleting a missing key returns false
            // without touching the file; a failed save also returns false although the key is
            // already gone from memory.
            return _store.TryRemove( key , out value ) && Save();
        }


        public PersistentResult<T> GetValue<T>( string key )
        {
            // A failed load leaves the store empty, so this status is checked first to keep a
            // corrupt file from looking like a missing key, until SetValue stores a value.
            if ( _isLoadingFailed )
                return PersistentResult<T>.Failure( PersistentResultStatus.Fatal , null );

            // This flag stays set until SetValue stores a value, which reads then find.
            if ( _fileNotFound )
                return PersistentResult<T>.Failure( PersistentResultStatus.FileNotFound , null );

            object value;
            if ( !_store.TryGetValue( key , out value ) )
                return PersistentResult<T>.Failure( PersistentResultStatus.KeyNotFound , null );

            T result;
            try
            {
                // Containers and integers are turned back into JSON text and parsed as T, so a
                // long 42 read as int yields 42.
                if ( ( value is JObject ) || ( value is JArray ) || ( value is long ) )
                {
                    var settings = new JsonSerializerSettings
                                   {
                                       NullValueHandling = NullValueHandling.Ignore ,
                                       DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
                                   };
                    result = JsonConvert.DeserializeObject<T>( value.ToString() , settings );
                }
                else
                {
                    // Values set during this run are still the original objects, so a plain cast
                    // works; a string or double read back from the file (a Guid, TimeSpan, decimal
                    // or float) is converted to T, and a value that doesn't convert is reported as Fatal.
                    result = value is T || value == null ? (T) value : JToken.FromObject( value ).ToObject<T>();
                }
            }
            catch ( Exception exception )
            {
                _logger.Error( exception , $"Unable to get value by \"{key}\" key from persistent storage." );
                return PersistentResult<T>.Failure( PersistentResultStatus.Fatal , exception.Message );
            }

            return PersistentResult<T>.Success( result );
        }


        public bool SetValue<T>( string key , T value )
        {
            // Adds or overwrites the key; for a reference type the instance itself is held, so its
            // later state is what the next save writes.
            _store.AddOrUpdate( key , value , ( k , v ) => value );
            // The store now holds what reads should find, whether or not the file was there or loaded.
            _fileNotFound = _isLoadingFailed = false;
            // The result reflects only the file write; the value stays in memory even when Save
            // returns false.
            return Save();
        }


        public bool Clear()
        {
            // Memory is emptied before taking the lock and whether or not the delete succeeds; the
            // load flags are left unchanged.
            _store.Clear();

            lock ( SyncObject )
            {
                try
                {
                    // File.Delete does not throw for a missing file in an existing directory, so
                    // clearing with no file returns true.
                    File.Delete( PersistentFilePath );
                    return true;
                }
                catch ( Exception exception )
                {
                    _logger.Error( exception , "Unable to delete persistent storage file." );
                }

                return false;
            }
        }

        #endregion

        private void Load()
        {
            // Both flags are reset so that only this load decides what GetValue reports.
            _fileNotFound = false;
            _isLoadingFailed = false;

            // A missing file is not an error: the store stays empty and reads report FileNotFound.
            if ( !File.Exists( PersistentFilePath ) )
            {
                _logger.Warn( $"Persistent storage file \"{PersistentFilePath}\" doesn't exist.'" );
                _fileNotFound = true;
                return;
            }

            lock ( SyncObject )
            {
                try
                {
                    var settings = new JsonSerializerSettings
                                   {
                                       NullValueHandling = NullValueHandling.Ignore ,
                                       DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
                                   };
                    // The top-level JSON must be an object; text such as null deserializes to a
                    // null dictionary, the ConcurrentDictionary constructor then throws, and the
                    // catch marks the load as failed.
                    var dict = JsonConvert.DeserializeObject<Dictionary<string , object>>( File.ReadAllText( PersistentFilePath , Encoding.UTF8 ) , settings );
                    _store = new ConcurrentDictionary<string , object>( dict );
                    return;
                }
                catch ( Exception exception )
                {
                    _logger.Error( exception , $"Unable to load persistent storage." );
                }

                // Reached only after an exception, leaving _store as it was, which at construction
                // is empty.
                _isLoadingFailed = true;
            }
        }


        private bool Save()
        {
            lock ( SyncObject )
            {
                try
                {
                    // ensure we have all directories to save the file
                    var dir = Path.GetDirectoryName( PersistentFilePath );
                    if ( !string.IsNullOrEmpty( dir ) && !Directory.Exists( dir ) )
                        Directory.CreateDirectory( dir );

                    var settings = new JsonSerializerSettings
                                   {
                                       NullValueHandling = NullValueHandling.Ignore ,
                                       DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
                                   };
                    // The JSON is built before the emptiness check, so a serialization error fails
                    // the save even when the file would have been deleted.
                    var json = JsonConvert.SerializeObject( _store , Formatting.Indented , settings );
                    // A store holding only nulls or empty collections counts as empty; for example
                    // {"a": null, "b": []} deletes the file rather than writing it.
                    if ( DoesStoreContainAnyData() )
                    {
                        File.WriteAllText( PersistentFilePath , json , Encoding.UTF8 );
                    }
                    else
                    {
                        // delete data file, it doesn't contain any data
                        if ( File.Exists( PersistentFilePath ) )
                        {
                            _logger.Debug( $"Deleting persistent storage file \"{PersistentFilePath}\", as it doesn't contain any data." );
                            if ( File.Exists( PersistentFilePath ) )
                            {
                                try
                                {
                                    File.Delete( PersistentFilePath );
                                }
                                catch ( Exception exception )
                                {
                                    _logger.Error( exception , "Unable to delete persistent storage file." );
                                }
                            }
                        }
                    }

                    // True both after writing and after deleting, including when the inner delete
                    // threw, since that error is logged and absorbed there.
                    return true;
                }
                catch ( Exception exception )
                {
                    _logger.Error( exception , "Unable to save data to persistent storage file." );
                }
            }

            return false;
        }


        private bool DoesStoreContainAnyData()
        {
            foreach ( var value in _store.Values )
            {
                // JArray and JObject match through their token children, so an empty container
                // loaded from the file counts as empty; a string does not match, so an empty
                // string still counts as data.
                if ( value is IEnumerable<object> col )
                {
                    if ( !col.Any() )
                        continue;
                    return true;
                }

                if ( value != null )
                    return true;
            }

            return false;
        }

    }

}
