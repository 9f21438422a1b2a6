/*
 * Forwards resolution and registration calls to the Unity container that BootstrapperRunner stored
 * for the current session. Every call reads BootstrapperRunner.Container afresh, so it works only
 * after that session's bootstrap has completed.
 */
using System;
using Microsoft.Practices.Unity;
using Microsoft.Practices.ServiceLocation;

namespace Sage.PL.FK.Application
{
	public static class DIContainer
	{
		public static IServiceLocator GetServiceLocator()
		{
			return BootstrapperRunner.Container.Resolve<IServiceLocator>();
		}

		public static TInterface Resolve<TInterface>()
		{
			return BootstrapperRunner.Container.Resolve<TInterface>();
		}

		public static object Resolve(Type type)
		{
			return BootstrapperRunner.Container.Resolve(type);
		}

		public static void RegisterInstance<TInterface>(TInterface instance) where TInterface : class
		{
			// TInterface is inferred as the generic argument, so the instance is registered under
			// TInterface rather than under its runtime type.
			BootstrapperRunner.Container.RegisterInstance(instance);
		}

		public static void RegisterType<TFrom, TTo>() where TTo : TFrom
		{
			BootstrapperRunner.Container.RegisterType<TFrom, TTo>();
		}
	}
}
