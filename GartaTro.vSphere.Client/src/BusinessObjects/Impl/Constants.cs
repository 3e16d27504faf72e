/*
 * Holds the property names shared by every managed entity and every extensible managed object,
 * kept apart from the per-type descriptor lists.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public static class Constants
    {
        public static class ExtensibleManagedObject
        {
            /// <summary>
            /// static readonly fixes only the reference. The array is one shared instance, so
            /// changing an element changes it for every reader.
            /// </summary>
            public static readonly string[] ChildPropertyNames = new[]
            {
                "availableField",
                "value",
            };
        }

        public static class ManagedEntity
        {
            /// <summary>
            /// Properties common to all entities, such as name, parent, and the alarm and status
            /// fields.
            /// </summary>
            public static readonly string[] ChildPropertyNames = new[]
            {
                "alarmActionsEnabled",
                "configIssue",
                "configStatus",
                "customValue",
                "declaredAlarmState",
                "disabledMethod",
                "effectiveRole",
                "name",
                "overallStatus",
                "parent",
                "permission",
                "recentTask",
                "tag",
                "triggeredAlarmState",
            };
        }
    }
}
