/*
 * Hands out 64-bit identifiers not already in the used set, which is seeded at construction and
 * guarded by one lock. usedGUIDs is marked for JSON serialization through JsonProperty.
 */
using Quavarel;
using System;
using System.Collections.Generic;
using KoNewtonsoft.Json;

namespace Quavarel.Utils
{
    public sealed class KoGUIDMapper
    {
		[JsonProperty]
		private HashSet<UInt64> usedGUIDs;
        private object mutex = new object();

        public KoGUIDMapper()
        {
            usedGUIDs = new HashSet<UInt64>();
        }

        public KoGUIDMapper(IEnumerable<UInt64> usedGUIDs)
        {
            this.usedGUIDs = new HashSet<UInt64>(usedGUIDs);
        }

        public bool IsGUIDUsed(UInt64 guid)
        {
            var used = false;
            lock (mutex)
            {
                used = usedGUIDs.Contains(guid);
            }

            return used;
        }

        public UInt64 NewGUID()
        {
            var guid = (UInt64)0;
            lock (mutex)
            {
                do
                {
                    guid = (UInt64)KoRandomizer.NextLong();
                } while (IsGUIDUsed(guid));

                usedGUIDs.Add(guid);
            }

            return guid;
        }
    }
}
