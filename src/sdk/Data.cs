/*
 * Stores a string-to-string bag that carries SDK request and result fields between the game and
 * each SDK wrapper. Keys can be given as strings or as Key enum values, which map to their enum
 * names, so both forms reach the same entry. serialize and deserialize turn the bag into and out
 * of a flat "k=v;k=v" string, which is what the Java side receives.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace sdk
{
    public class Data
    {
        /// <summary>
        /// Returns a fresh array copy of the keys on each read, so changing the array does not
        /// change the bag.
        /// </summary>
        public string[] keys
        {
            get
            {
                String[] keysArray = new String[this.datas.Count];
                this.datas.Keys.CopyTo(keysArray, 0);
                return keysArray;
            }
        }

        public string[] values
        {
            get
            {
                String[] valuesArray = new String[this.datas.Count];
                this.datas.Values.CopyTo(valuesArray, 0);
                return valuesArray;
            }
        }

        public string this[string k]
        {
            get { return get(k); }
            set { set(k, value); }
        }

        public string this[Key k]
        {
            get { return get(k); }
            set { set(k, value); }
        }

        /// <summary>
        /// Key.roleID is stored under the string "roleID", so set(Key.roleID, v) and set("roleID",
        /// v) write the same entry.
        /// </summary>
        public string get(Key k)
        {
            return get(Enum.GetName(typeof(Key), k));
        }

        public void set(Key k, string v)
        {
            set(Enum.GetName(typeof(Key), k), v);
        }

        /// <summary>
        /// A missing key throws instead of returning null, so callers must set every key they later
        /// read.
        /// </summary>
        public string get(string k)
        {
            if (this.datas.ContainsKey(k))
            {
                return this.datas[k];
            }

            throw new Exception(string.Format("key {0} not exist in SDK Data", k));
        }

        public void set(string k, string v)
        {
            // Adds the key or overwrites its existing value.
            this.datas[k] = v;
        }

        private Dictionary<string, string> datas = new Dictionary<string, string>();

        /// <summary>
        /// Joins pairs as key=value separated by ';', with no escaping, in dictionary enumeration
        /// order. Two entries give "a=1;b=2".
        /// </summary>
        public String serialize()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var row in this.datas)
            {
                if (sb.Length > 0)
                {
                    sb.Append(";");
                }

                sb.AppendFormat("{0}={1}", row.Key, row.Value);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Splits on ';' and then on '='. Empty segments are skipped, so an empty string yields an
        /// empty Data. Each non-empty segment must contain '=', and only the text before a second
        /// '=' is kept as the value.
        /// </summary>
        public static Data deserialize(string args)
        {
            Data data = new Data();
            var rows = args.Split(';');
            if (rows.Length > 0)
            {
                foreach (var row in rows)
                {
                    if (row.Length > 0)
                    {
                        var kv = row.Split('=');
                        data.set(kv[0], kv[1]);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// A single static instance shared by every caller, so any value set on it is seen
        /// everywhere.
        /// </summary>
        public static Data empty = new Data();
    }
}
