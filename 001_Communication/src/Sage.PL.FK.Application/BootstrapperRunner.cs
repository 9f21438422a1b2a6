/*
 * Starts the application bootstrapper for one chosen session and tears it down again, keeping the
 * state of each session apart. The public Run only records a pending request in the static
 * DataToRunSession and subscribes to FCommonServer.SessionOpened. When the session with the
 * requested id opens, the handler copies the request into that session's own CSessionData and
 * calls the private Run. That method chooses a bootstrapper by licence code, runs it and
 * initializes its modules, and registers licence use unless in OLE mode. Close undoes this and
 * must follow a completed Run in the same session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;

using Sage.PL.Navigation.Interfaces;

using Sage.PL.Common.Application;
using Sage.PL.Common.Tools;
using Sage.PL.Common.Interfaces;
using Sage.PL.Tools;

using Symfonia.Common.Defs;
using Symfonia.Common.Users;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Unity;
using Sage.PL.SplashAndLogin.Controls;
using Sage.PL.Users.Interfaces;

namespace Sage.PL.FK.Application
{
	public static class BootstrapperRunner
	{
		static BootstrapperRunner()
		{
			// The handler is attached once, when the type is first used, so it is in place before
			// any bootstrapper loads modules.
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}

		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Only requests whose name contains this text are handled; null is returned for every
			// other name, so the runtime carries on with its normal resolution failure.
			if (args.Name.Contains("Microsoft.Practices.ServiceLocation"))
			{
				// A copy that is already loaded is reused if its full name matches, whatever its
				// version.
				var asm = AppDomain.CurrentDomain.GetAssemblies()
								   .FirstOrDefault(i => i.FullName.Contains("Microsoft.Practices.ServiceLocation"));

				if (asm != null)
				{
					return asm;
				}

				try
				{
					// The handler is detached while Assembly.Load runs, so that a resolve event
					// raised by that load cannot re-enter this method; the finally block
					// re-attaches it whether the load succeeds or throws.
					AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;

					return Assembly.Load("Microsoft.Practices.ServiceLocation, Version=1.3.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
				}
				finally
				{
					AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
				}
			}
			return null;
		}

		/// <summary>
		/// Per-session state; one instance serves as the pending request in DataToRunSession, and
		/// another lives in each session's data bag.
		/// </summary>
		private class CSessionData
		{
			public LicenceUseRegistrar LicenceUseRegistrar;
			public string ModuleLicenceCode;

			/// <summary>
			/// zaraportoanie rozpoczęcia sesji
			/// </summary>
			public bool Running;

			public bool ShowSplash = true;

			public bool IsOleVersion;

			/// <summary>
			/// określa, czy w sesji aktualnie zalogowanej ma być uruchomiony FK 
			/// </summary>
			public bool ShouldRunFKInThisSession;

			public string SessionIdToRun;

			public IUnityContainer Container;
		}

		/// <summary>
		/// Static and shared by all sessions, so only one request can be pending at a time; it is
		/// cleared once the matching session opens.
		/// </summary>
		private static CSessionData DataToRunSession;

		private static CSessionData SessionData//dostarcza wyizolowane dla każdej sesji dane
		{
			get
			{
				// The class name is the key, so each session gets its own instance, created on
				// first access and stored back into that session.
				string tmpDataName = typeof(BootstrapperRunner).Name;

				var tmpSessionData = FCommonServer.CurrentSession.GetData<CSessionData>(tmpDataName);

				if (tmpSessionData == null)
				{
					tmpSessionData = new CSessionData();

					FCommonServer.CurrentSession[tmpDataName] = tmpSessionData;
				}

				return tmpSessionData;
			}
		}

		/// <summary>
		/// Shared by all sessions; each call to the public Run overwrites it.
		/// </summary>
		private static List<Type> ExternalModules;

		/// <summary>
		/// Starts nothing directly and throws if an earlier request is still waiting for its
		/// session to open.
		/// </summary>
		public static void Run(bool bShowSplash, bool isOleVersion, string sessionIdToRun, List<Type> externalModules, string moduleLicenceCode)
		{
			ExternalModules = externalModules;

			if (DataToRunSession != null)
			{
				throw new Exception("Sage50cBootstrapperRunner.Run(): Propercja DataToRunSession jest już ustawiona!");
			}

			DataToRunSession = new CSessionData
				               {
					               ShowSplash = isOleVersion ? false : bShowSplash,
								   IsOleVersion = isOleVersion,
					               SessionIdToRun = sessionIdToRun,
								   ModuleLicenceCode = moduleLicenceCode
				               };

			// The handler stays subscribed after it fires and ignores later sessions, because
			// DataToRunSession is null by then.
			FCommonServer.SessionOpened += FCommonServer_SessionOpened;
		}


		static private void FCommonServer_SessionOpened(object sender, SessionArgs e)
		{
			var tmpToRun = DataToRunSession;
			// The comparison is ordinal and case-sensitive.
			if (tmpToRun == null || !string.Equals(tmpToRun.SessionIdToRun, e.SessionId))
			{
                //wyjście i pozostawienie SheetsManagera w pierwotnym stanie, zeby dalsze sesje mogly korzystać z SheetsManagera ma sesji pierwotnej
				return;
			}

			// SessionData resolves through FCommonServer.CurrentSession, so these values go into
			// whichever session is current while the event is raised.
			SessionData.ShowSplash = tmpToRun.ShowSplash;
			SessionData.IsOleVersion = tmpToRun.IsOleVersion;
			SessionData.SessionIdToRun = tmpToRun.SessionIdToRun;
			SessionData.ModuleLicenceCode = tmpToRun.ModuleLicenceCode;	       				
			// This flag is what makes the private Run and Close do anything; in sessions where it
			// is not set, both return at once.
			SessionData.ShouldRunFKInThisSession = true;
			// Clearing the pending request allows the public Run to be called again for another
			// session.
			DataToRunSession = null;

			Run();
		}

		private static void Run()
		{
			using (new PerformanceMeterScope("BootstrapperRunner.Run()"))
			{
				if (!SessionData.ShouldRunFKInThisSession)
				{
					return;
				}

				// A second run in the same session throws instead of bootstrapping twice.
				if (SessionData.Running)
				{
					throw new Exception(@"Sage50cBootstrapperRunner: Metoda Run() uruchomiona ponownie w sesji " + FCommonServer.CurrentSession.SessionId);
				}

				try
				{
					UnityBootstrapper bootstrapper;

					// The comparison ignores case, so "f50" also selects Sage50cBootstrapper; any
					// other code, null included, gets FKBootstrapper. isOleVersion is set before
					// Run is called on either one.
					if (String.Equals(SessionData.ModuleLicenceCode, Sage50cConstants.ModuleLicenceCode, StringComparison.OrdinalIgnoreCase))
					{
						bootstrapper = new Sage50cBootstrapper(ExternalModules);
						((Sage50cBootstrapper)bootstrapper).isOleVersion = SessionData.IsOleVersion;
							//  #56831 - wprowadzenie bootstrappera dedykowanego dla FK, aby umożliwić _standardowe_ logowanie do aplikacji.
					}
					else
					{
						bootstrapper = new FKBootstrapper(ExternalModules);
						((FKBootstrapper)bootstrapper).isOleVersion = SessionData.IsOleVersion;
					} //  #56831

					
					bootstrapper.Run();
										
					// The container is stored so that DIContainer and Close can reach it later.
					SessionData.Container = bootstrapper.Container;
					var extender = bootstrapper.Container.Resolve<IModulesExtender>();

					extender.PostInitializeModules();

					SessionData.LicenceUseRegistrar = bootstrapper.Container.Resolve<LicenceUseRegistrar>();
					if (!SessionData.IsOleVersion)
					{
						SessionData.LicenceUseRegistrar.RegisterLicenceUse(SessionData.ModuleLicenceCode); //powinno być możliwe uruchomienie aplikacji w wersjach OLE bez masowego zajmowania licencji
					}


					// Running is set only after every step has succeeded; if any step throws, it
					// stays false and a later Close throws.
					SessionData.Running = true;
				}
				catch (Exception e)
				{
					// Builds one line per message, outermost first, down the InnerException chain.
					// The bare throw rethrows the originally caught exception, even though e has
					// been reassigned.
					StringBuilder exceptionMessageBuilder = new StringBuilder();
					exceptionMessageBuilder.AppendLine(e.Message);
					while (e.InnerException != null)
					{
						e = e.InnerException;
						exceptionMessageBuilder.AppendLine(e.Message);
					}
					MessageBox.Show(exceptionMessageBuilder.ToString(), "Błąd uruchamiania aplikacji", MessageBoxButton.OK, MessageBoxImage.Error);
					throw;
				}
			}
		}

		/// <summary>
		/// Returns quietly in sessions not chosen for the run, and throws if Run never completed
		/// here.
		/// </summary>
		public static void Close()
		{
			var active = SessionData;
			if (!active.ShouldRunFKInThisSession)
			{
				return;
			}

			if (!active.Running)
			{
				throw new Exception("Sage50cBootstrapperRunner: Zawołany Close() a Run() nie był uruchomiony w sesji " + FCommonServer.CurrentSession.SessionId);
			}

			try
			{
				var extender = active.Container.Resolve<IModulesExtender>();

				extender.DeinitializeModules();

				if (SplashManager.IsVisible)
				{
					SplashManager.Hide();
				}

				//ulotnić "licencje bieżące" (efektywnie - można uruchomić ponownie F50 /po wylogowaniu)
				if (!active.IsOleVersion)
				{
					// Licence use is released before the WPF application shuts down; in OLE mode
					// neither happens and the host keeps running.
					active.LicenceUseRegistrar.UnregisterLicenceUse(active.ModuleLicenceCode);
                    System.Windows.Application.Current.Shutdown();
                }
            }
			finally
			{
				// Running is cleared even when deinitialization throws, so a second Close throws.
				active.Running = false;
			}
		}

		public static bool ShowSplash { get { return SessionData.ShowSplash; } }

		/// <summary>
		/// Null until the private Run has stored a container for the current session.
		/// </summary>
		public static IUnityContainer Container { get { return SessionData.Container; } }
	}
}
