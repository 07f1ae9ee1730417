using System;
using System.Web;
using Core.DAL.Repo;
using Core.Utilities;
using RtgsWeb.Utilities;

namespace RtgsWeb
{
    /// <summary>
    /// Global Application class.
    /// </summary>
    public class Global : HttpApplication
    {
        /// <summary>
        /// Raises the Start event when a new application instance is created.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Application_Start(Object sender, EventArgs e)
        {
            try
            {
                // Every application start stores a fixed limit of 1000 branches in application
                // state.
                Application[Settings.MaxBranch] = 1000;
            }
            catch (Exception ex)
            {
                // Any failure here is rethrown with a "License not found!!" prefix, which stops
                // the application start.
                throw new Exception("License not found!! " + ex.Message);
            }

	        // log4net is configured from the application's XML configuration once per application
	        // start.
	        log4net.Config.XmlConfigurator.Configure();
	        // Reloads the settings into application state, using Server to resolve server-side
	        // paths.
	        WebUtilities.ReloadAppSettings(Application, Server);
        }

        /// <summary>
        /// Raises the End event when the last instance of the application ends.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Application_End(Object sender, EventArgs e)
        {
             
        }
        
        /// <summary>
        /// Raises the Error event when an unhandled exception is thrown.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Application_Error(object sender, EventArgs e)
        {
            
        }
        
        /// <summary>
        /// Raises the Start event when a new session is created.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Session_Start(Object sender, EventArgs e)
        {
            
        }
        
        /// <summary>
        /// Raises the End event when a session instance ends.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Session_End(Object sender, EventArgs e)
        {
            
        }
    }
}
