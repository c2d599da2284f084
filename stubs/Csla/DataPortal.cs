// Stand-in for CSLA .NET: the data portal, run in the caller's process. It creates the
// business object through its (usually non-public) constructor and calls the object's own
// DataPortal_Create / DataPortal_Fetch / DataPortal_Delete method, whose parameter fits the
// criteria. An exception thrown by that method reaches the caller as it was thrown.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Csla
{
    public static class DataPortal
    {
        #region Public methods

        /// <summary>
        /// Creates a new object: marked new, then its DataPortal_Create() is called.
        /// </summary>
        public static T Create<T>()
        {
            Core.BusinessBase obj = NewObject(typeof(T));
            obj.MarkNew();
            CallMethod(obj, "DataPortal_Create", null);
            return (T)(object)obj;
        }

        /// <summary>
        /// Loads an existing object through its DataPortal_Fetch(criteria); it is marked old.
        /// </summary>
        public static T Fetch<T>(object criteria)
        {
            Core.BusinessBase obj = NewObject(typeof(T));
            CallMethod(obj, "DataPortal_Fetch", criteria);
            obj.MarkOld();
            return (T)(object)obj;
        }

        /// <summary>
        /// Deletes an object through its DataPortal_Delete(criteria). The business type is the
        /// first type argument of a SingleCriteria, or else the type that declares the
        /// criteria class.
        /// </summary>
        public static void Delete(object criteria)
        {
            Type criteriaType = criteria.GetType();
            Type objectType;
            if (criteriaType.IsGenericType && criteriaType.GetGenericTypeDefinition() == typeof(SingleCriteria<,>))
            {
                objectType = criteriaType.GetGenericArguments()[0];
            }
            else
            {
                objectType = criteriaType.DeclaringType;
            }
            if (objectType == null)
            {
                throw new ArgumentException("No business object type for criteria " + criteriaType.FullName);
            }

            CallMethod(NewObject(objectType), "DataPortal_Delete", criteria);
        }

        #endregion

        #region Private methods

        private static Core.BusinessBase NewObject(Type objectType)
        {
            return (Core.BusinessBase)Activator.CreateInstance(objectType, true);
        }

        /// <summary>
        /// Calls the instance method of that name, declared on the object's type or a base type,
        /// that takes no parameter (criteria null) or one parameter that the criteria fits.
        /// </summary>
        private static void CallMethod(object obj, string methodName, object criteria)
        {
            MethodInfo method = FindMethod(obj.GetType(), methodName, criteria);
            if (method == null)
            {
                throw new MissingMethodException(obj.GetType().FullName, methodName);
            }

            try
            {
                method.Invoke(obj, criteria == null ? null : new object[] { criteria });
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        private static MethodInfo FindMethod(Type objectType, string methodName, object criteria)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = objectType; type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    if (method.Name != methodName)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    if (criteria == null ? parameters.Length == 0
                        : parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(criteria))
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
