using UnityEngine;
using Quavarel;
using PrideLin;
using System.Collections.Generic;

namespace Quavarel
{
    /// <summary>
    /// AllowMultiple lets a class list several systems; any one match is enough.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    /**
     * Attribute that allows you to specify for which systems this kobject is allowed to be imported.
     */
    public class AutoImport : System.Attribute
    {
        protected System.Type systemType;

        public AutoImport(System.Type SystemType)
        {
            systemType = SystemType;
        }

        public System.Type GetSystemType()
        {
            return systemType;
        }

        /**
         * Method that assume a kobject has a List<AutoImport> attributes,
         * and checks if the given systemType matches ANY of this attributes.
         * If it does, returns true.
         */
        public static bool CanSystemImportClass(System.Type systemType, System.Type classType)
        {
            // Inherit is true, so attributes declared on base classes also count.
            object[] autoImports = classType.GetCustomAttributes(typeof(AutoImport), true);
            bool onKoObjectList = false;
            for (int j = 0; j < autoImports.Length; j++)
            {
                AutoImport autoImportAttribute = autoImports[j] as AutoImport;
                // Matches when the attribute's type is the system type itself, a base class of it,
                // or an interface it implements.
                bool hasSystemOnBaseClass = autoImportAttribute.GetSystemType().IsAssignableFrom(systemType) ;
                bool hasSystemVia = new List<System.Type>(systemType.GetInterfaces()).Contains(autoImportAttribute.GetSystemType());
                if (hasSystemOnBaseClass || hasSystemVia)
                {
                    onKoObjectList = true;
                    break;
                }
            }
            // False when the class carries no AutoImport at all.
            return onKoObjectList;
        }
    }

}
