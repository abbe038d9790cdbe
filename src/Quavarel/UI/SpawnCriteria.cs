using System;
using System.Collections.Generic;

namespace Quavarel.UI {
    /// <summary>
    /// A class representing restrictions on when a prototype can be spawned
    /// </summary>
    public class SpawnCriteria : System.IComparable<SpawnCriteria> {
        /// <summary>
        /// CompareTo sorts ascending, so lower priority values come first. A null argument throws.
        /// </summary>
        public int priority;
        /// <summary>
        /// Both dictionaries are keyed by UIEntityType and map to entity counts.
        /// </summary>
        public Dictionary<UIEntityType, int> minimunEntitiesSpawned;
        public Dictionary<UIEntityType, int> maximimumEntitiesSpawned;

        /// <summary>
        /// Compare only the priority (First priority, less priority)
        /// </summary>
        /// <returns>The to.</returns>
        /// <param name="other">Other.</param>
        public int CompareTo(SpawnCriteria other) {
            return priority.CompareTo(other.priority);
        }

        /// <summary>
        /// Gets a copy of No criteria
        /// </summary>
        /// <value>The no criteria.</value>
        public static SpawnCriteria NoCriteria {
            // Each access builds new dictionaries, so callers may change the result without
            // affecting other copies.
            get {
                SpawnCriteria criteria = new SpawnCriteria();
                criteria.priority = 0;
                criteria.minimunEntitiesSpawned = new Dictionary<UIEntityType, int>();
                criteria.maximimumEntitiesSpawned = new Dictionary<UIEntityType, int>();
                return criteria;
            }
        }

        /// <summary>
        /// Only Entities SpawnCriteria with a limit of 0
        /// </summary>
        /// <value>The only entity.</value>
        public static SpawnCriteria OnlyEntity {
            get {
                SpawnCriteria result = NoCriteria;
                // Starts from a fresh NoCriteria, so priority stays 0 and minimums stay empty.
                // Every UIEntityType value gets a maximum of 0.
                KoMathTools.EnumForEach<UIEntityType>((UIEntityType enumValue) => {
                    result.maximimumEntitiesSpawned[enumValue] = 0;
                });
                return result;
            }
        }

        /// <summary>
        /// Only popup entity SpawnCriteria with a limit of 0
        /// </summary>
        /// <value>The only popup entity.</value>
        public static SpawnCriteria OnlyPopupEntity {
            get {
                SpawnCriteria result = NoCriteria;
                // Only the Popup maximum is set. Other types get no entry.
                result.maximimumEntitiesSpawned[UIEntityType.Popup] = 0;
                return result;
            }
        }

        /// <summary>
        /// Only panel entity SpawnCriteria with a limit of 0
        /// </summary>
        /// <value>The only panel entity.</value>
        public static SpawnCriteria OnlyPanelEntity {
            get {
                SpawnCriteria result = NoCriteria;
                // Only the Panel maximum is set. Other types get no entry.
                result.maximimumEntitiesSpawned[UIEntityType.Panel] = 0;
                return result;
            }
        }

        /// <summary>
        /// Only tab entity SpawnCriteria with a limit of 0
        /// </summary>
        /// <value>The only tab entity.</value>
        public static SpawnCriteria OnlyTabEntity {
            get {
                SpawnCriteria result = NoCriteria;
                // Only the Tab maximum is set. Other types get no entry.
                result.maximimumEntitiesSpawned[UIEntityType.Tab] = 0;
                return result;
            }
        }
    }
}
