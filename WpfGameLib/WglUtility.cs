/*
 * Runs an action inside one try/catch so an exception is reported instead of propagated. The one-
 * and two-argument forms wrap their delegate and arguments in a parameterless closure and pass it
 * to the shared wrapper, which logs the exception and shows it in a modal error box.
 */
using System;
using System.Windows;
using NLog;

namespace WpfGameLib
	{
	/// <summary>
	/// Runs event-handler work so that an exception is logged and shown instead of ending the
	/// program.
	/// </summary>
	public static class WglUtility
		{
		public delegate void Arg1Action( object aArg );
		public delegate void Arg2Action( object aArg1, object aArg2 );

		private static Logger logger = LogManager.GetCurrentClassLogger();

		public static void Arg1ExceptionLogging( Arg1Action aAction, object aArg, string aCallerName, string aDescription )
			{
			ButtonActionExceptionLogging( () => aAction( aArg ), aCallerName, aDescription );
			}

		public static void Arg2ExceptionLogging( Arg2Action aAction, object aArg1, object aArg2, string aCallerName, string aDescription )
			{
			ButtonActionExceptionLogging( () => aAction( aArg1, aArg2 ), aCallerName, aDescription );
			}

		public static void ButtonActionExceptionLogging( Action aAction, string aCallerName, string aDescription )
			{
			try
				{
				aAction();
				}
			catch( Exception ex )
				{
				// The exception is not rethrown, so the caller carries on as if the action had
				// returned normally.
				Report( ex, aCallerName, aDescription );
				}
			}

		private static void Report( Exception aEx, string aCallerName, string aDescription )
			{
			// For example, caller "Save" and description "click" give "Save (click): got ex: "
			// followed by the exception message.
			string text = aCallerName + " (" + aDescription + "): got ex: " + aEx.Message;
			logger.Error( aEx, text );
			MessageBox.Show( text, "Error", MessageBoxButton.OK, MessageBoxImage.Error );
			}
		}
	}
