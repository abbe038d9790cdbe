/*
 * Tracks a set of owner objects as locks and counts as locked while any owner holds one. Every
 * read and change of the set happens under one private mutex, so callers on different threads see
 * a consistent count.
 */
using System.Collections.Generic;

namespace Quavarel {
    
    public sealed class MultiLock : ILockable {

        HashSet<object> locks;
        object mutex;

        public MultiLock() {
            mutex = new object();
            locks = new HashSet<object>();
        }

        public bool IsLocked {
            get {
                lock(mutex) {    
                    return locks.Count > 0;
                }
            }
        }

        /// <summary>
        /// Returns false when this key already holds a lock, so locking twice with the same key
        /// needs only one Unlock.
        /// </summary>
        public bool Lock(object key) {
            bool lockCreated = false;

            lock(mutex) {    
                if(!locks.Contains(key)) {  // locks is _not_ Thread Safe.
                    locks.Add(key);
                    lockCreated = true;
                }
            }
            return lockCreated;
        }

        /// <summary>
        /// Returns true only when removing this key leaves no locks; removing one of two keys
        /// returns false, and so does an unknown key.
        /// </summary>
        public bool Unlock(object key) {

            bool lockRemoved = false;

            lock(mutex) {    
                if(locks.Contains(key)) { // locks is _not_ Thread Safe.
                    locks.Remove(key);
                    lockRemoved = locks.Count <= 0;
                }
            }
            return lockRemoved;
        }

    }

}
