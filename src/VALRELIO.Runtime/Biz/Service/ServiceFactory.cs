/*
 * Resolves a service interface to its registered class and builds a fresh instance with the
 * parameterless constructor on every call.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Org.Services;
using VALRELIO.Workflow.Tasks.Services;

namespace VALRELIO.Runtime.Biz.Service
{
    public class ServiceFactory
    {
        private static Dictionary<Type, Type> services = new Dictionary<Type, Type>
        {
            { typeof(IUserRelService), typeof(UserRelService) },
            { typeof(ITaskService), typeof(TaskService) },
        };

        public static T GetService<T>()
        {
            // A type that is not in the map throws KeyNotFoundException.
            return (T)Activator.CreateInstance(services[typeof(T)]);
        }
    }
}
