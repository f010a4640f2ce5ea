/*
 * Holds one lazily built Autofac container, created by CurrentFactory on first access to Instance
 * and then cached.
 */
using System;
using Autofac;

namespace Dalrivex.DesignAtoms.Configuration
{
	public static class Injector
	{
		public delegate IContainer Factory();

		public static Factory CurrentFactory;
		private static IContainer _instance;

		public static IContainer Instance
		{
			get
			{
				if (_instance != null)
					return _instance;

				// CurrentFactory must be assigned before Instance is first read, and once a
				// container is cached, later changes to it have no effect.
				if (CurrentFactory == null)
					throw new InvalidOperationException("Injector is not initialzed!");

				_instance = CurrentFactory();
				return _instance;
			}
		}
	}
}
