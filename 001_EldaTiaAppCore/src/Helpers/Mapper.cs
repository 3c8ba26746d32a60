/*
 * Copies public instance property values from one object onto the same-named writable properties
 * of another, using reflection, so the two objects may be of different types.
 */
using System.Reflection;

namespace EldaTia.App.Core.Helpers
{
    public class Mapper
    {
        public static void MapProp(object sourceObj, object targetObj)
        {
            var sourceType = sourceObj.GetType();
            var targetType = targetObj.GetType();

            var sourceProps = sourceType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            var targetProps = targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var sourceProp in sourceProps)
            {
                var sourceVal = sourceProp.GetValue(sourceObj, null);

                // Matching is by exact, case-sensitive name only; property types are not compared,
                // so SetValue throws if a value cannot be assigned to the target property's type,
                // and source properties with no match are skipped.
                var targetProp = targetProps.FirstOrDefault(t => t.Name == sourceProp.Name);

                if (targetProp != null && targetProp.Name == sourceProp.Name && targetProp.CanWrite)
                {
                    targetProp.SetValue(targetObj, sourceVal);
                }
            }
        }
    }
}
