/*
 * Removes the BlogRoll web part from a site collection's web part gallery when this site-scoped
 * feature is deactivated, provided the feature's solution is deployed to the site's web
 * application. FeatureDeactivating resolves the site from the feature parent, looks the solution
 * up in the farm and hands the site to DeleteWebPartFromGallery. That method finds the gallery
 * item by the part of its file name before the first dot. Errors in both methods are written
 * through LogInformation and then rethrown. The activation, install and uninstall handlers make no
 * gallery changes.
 */
using System;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

namespace BraleTo.SharePoint.BlogRollSolution
{
    /// <summary>
    /// Class to implement Feature activation event handlers.
    /// </summary>
    [CLSCompliant(false)]
    public class BlogRollFeatureReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// BlogRollFeatureReceiver with null Site.
        /// </summary>
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            SPSite site = null;
            try
            {
            }
            finally
            {
                if (site != null)
                {
                    site.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletion of the webpart from the Webpart gallery.
        /// </summary>
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            SPSite site = null;

            try
            {
                // Feature.Parent is cast directly, so the feature must be scoped to a site
                // collection; any other parent type throws InvalidCastException, which the catch
                // below logs and rethrows.
                site = (SPSite)properties.Feature.Parent;
                Guid solutionId = properties.Definition.SolutionId;
                if (site != null)
                {
                    LogInformation.WriteLog("Got the site", "FeatureDeActivated_BlogRollFeatureReceiver");
                    SPSolution solution = site.WebApplication.Farm.Solutions[solutionId];
                    // The gallery is only touched when the solution is deployed to this site's web
                    // application; otherwise deactivation finishes silently without removing
                    // anything.
                    if (solution != null && solution.DeployedWebApplications != null && solution.DeployedWebApplications.Contains(site.WebApplication))
                    {
                       site.AllowUnsafeUpdates = true;
                       BlogRollFeatureReceiver.DeleteWebPartFromGallery(site);
                       site.AllowUnsafeUpdates = false;
                    }
                }
            }
            catch (Exception exception)
            {
                LogInformation.WriteLog(exception.Message + exception.StackTrace, "FeatureDeActivated_BlogRollFeatureReceiver");
                // The bare throw keeps the original stack trace, so the caller sees the cast,
                // lookup or gallery failure after it has been logged.
                throw;
            }
        }

        /// <summary>
        /// FeatureInstalled with empty code.
        /// </summary>
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }
        
        /// <summary>
        /// FeatureUnInstalled with empty code.
        /// </summary>
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }
        
        /// <summary>
        /// To delete Blog Roll web part from the web part gallery.
        /// </summary>
        /// <param name="site">Site from which feature is deactivated</param>
        private static void DeleteWebPartFromGallery(SPSite site)
        {
            try
            {
                if (site != null && site.RootWeb != null)
                {
                    SPList catalogForWebParts = site.GetCatalog(SPListTemplateType.WebPartCatalog);
                    // Walks the gallery from the last index down to 0 and stops at the first
                    // match, so at most one item is deleted per deactivation.
                    for (int count = catalogForWebParts.ItemCount - 1; count >= 0; count--)
                    {
                        string webPartTitle = catalogForWebParts.Items[count].Name;
                        // Keeps the text before the first dot, so BlogRoll.webpart becomes
                        // BlogRoll; a name without a dot gives IndexOf -1, Substring then throws,
                        // and the catch below logs and rethrows.
                        webPartTitle = webPartTitle.Substring(0, webPartTitle.IndexOf('.'));
                        if (GeneralConstants.BlogRollWebPart == webPartTitle)
                        {
                            catalogForWebParts.Items[count].Delete();
                            LogInformation.WriteLog("Web Part : " + webPartTitle + " is removed ", "FeatureDeActivated_DeleteWebPartFromGallery_BlogRollFeatureReceiver");
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogInformation.WriteLog(exception.Message + exception.StackTrace, "FeatureDeActivated_DeleteWebPartFromGallery_BlogRollFeatureReceiver");
                throw;
            }
        }
   }
}
