/*
 * Serves as the game's key-value store by forwarding every read, write, key check and removal to
 * one DictionaryFile built from fixed file, signature and salt names. Set calls pass their
 * optional flush flag straight through. Flush and Destroy both call Write on the file, so values
 * set without flushing rely on one of those two being called later. Start has nothing to prepare,
 * because the DictionaryFile is built when the provider is constructed.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.Script.Framework.Util;

namespace Assets.Script.Framework.Services.Persistence
{
    internal class PersistenceProvider : DB, Provider
    {
        private static readonly string FILE = "persist";
        private static readonly string SIGN = "persign";
        private static readonly string SALT = "localPersistenceFileHashSaltUsedInSigningChangingThisWillResultInNotPersistingTheData";
        /// <summary>
        /// Built during field initialisation, so the file object exists before Start and before any
        /// caller reaches the store.
        /// </summary>
        private readonly DictionaryFile _file = new DictionaryFile(FILE, SIGN, SALT);

        public PersistenceProvider() {

        }

        public void Start()
        {
            
        }

        public bool HasKey(string key)
        {
            return _file.HasKey(key);
        }
        public void SetFloat(string key, float val, bool flush = false)
        {
            _file.SetFloat(key, val, flush);
        }
        public void SetLong(string key, long val, bool flush = false)
        {
            _file.SetLong(key, val, flush);
        }
        public void SetInt(string key, int val, bool flush = false)
        {
            _file.SetInt(key, val, flush);
        }
        public void SetString(string key, string val, bool flush = false)
        {
            _file.SetString(key, val, flush);
        }
        public void SetBool(string key, bool val, bool flush = false)
        {
            _file.SetBool(key, val, flush);
        }
        public float GetFloat(string key, float def)
        {
            return _file.GetFloat(key, def);
        }
        public long GetLong(string key, long def)
        {
            return _file.GetLong(key, def);
        }
        public int GetInt(string key, int def)
        {
            return _file.GetInt(key, def);
        }
        public string GetString(string key, string def)
        {
            return _file.GetString(key, def);
        }
        public bool GetBool(string key, bool def)
        {
            return _file.GetBool(key, def);
        }
        public void Remove(string key)
        {
            _file.Remove(key);
        }
        /// <summary>
        /// Identical to Flush, so teardown ends with one more Write.
        /// </summary>
        public void Destroy()
        {
            _file.Write();
        }
        public void Flush()
        {
            _file.Write();
        }
    }

}
