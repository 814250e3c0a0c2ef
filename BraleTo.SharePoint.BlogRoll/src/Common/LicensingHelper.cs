/*
 * Works out whether the product's license allows use, caches that result per web, and reads it
 * back. GetProductStatus rechecks the license only when the last check is over a day old or the
 * license store reports a new update time. It then reads the license and maps its status and
 * edition to a ProductStatusInformation holding an error flag, a localized message and a check
 * time. StoreProductStatus encrypts that result into the current web's property bag under one key,
 * and ReadProductStatus decrypts and parses it back, so both rely on ToString and the string
 * constructor staying compatible. Writing goes through a site opened with the system account's
 * token, found by GetSystemToken and GetElevatedSite.
 */
using System;
using System.Globalization;
using System.Security.Permissions;
using CcLicenseManager;
using CcLicenseManager.Common;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using CC = BraleTo.SharePoint.BlogRoll.Common.Constants;

namespace BraleTo.SharePoint.BlogRoll.Common
{
    internal static class LicensingHelper
    {
        /// <summary>
        /// Gets the product status.
        /// </summary>
        /// <param name="LastVerifiedTime">The last verified time.</param>
        /// <param name="LicenseLastUpdatedTime">The license last updated time.</param>
        /// <returns>ProductStatusInformation</returns>
        public static ProductStatusInformation GetProductStatus(DateTime LastVerifiedTime, DateTime LicenseLastUpdatedTime)
        {
            //Start with a null product status
            ProductStatusInformation productStatus = null;

            //NOTE: Since this implementation is considered a low-security model,
            //we allow one day grace period for license enforcement

            //Get the latest license update time
            DateTime licenseLastUpdatedTime =
              LicenseCollection.GetLicenseLastUpdatedTime(CC.ProductName,
                                                          CC.Token);
            // A fresh check runs if the caller's last check is more than one day old or the
            // license's update time has changed; otherwise the method returns null. For example, a
            // last check 20 hours ago with an unchanged update time returns null, so callers must
            // treat null as "no new result".
            if ((DateTime.Now - LastVerifiedTime > TimeSpan.FromDays(1))
                || (licenseLastUpdatedTime != LicenseLastUpdatedTime))
            {
                //If verification frequency exceeded, create a new 
                //product status object
                productStatus = new ProductStatusInformation();
                // The update time read from the license store is kept on the new status object, so
                // a later call can pass it back as LicenseLastUpdatedTime and skip rechecking
                // until it changes.
                productStatus.LicenseLastVerifiedTime = licenseLastUpdatedTime;

                //Create a license object
                License license = null;
                try
                {
                    //Get the license
                    license =
                        LicenseCollection.ReadLicenseFromHive(CC.ProductName,
                                                              CC.Token);
                }
                catch (System.IO.FileNotFoundException fe)
                {
                    // A missing license file gets its own localized message. Each catch fills in
                    // the status, writes the exception to the trace log with a register, write and
                    // unregister sequence, and returns at once.
                    productStatus.IsError = true;
                    productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_LicenceFileNotFound");
                    productStatus.VerifiedTime = System.DateTime.Now;
                    Diagnostics.TraceProvider.RegisterTraceProvider();
                    Diagnostics.TraceProvider.WriteTrace(fe, typeof(LicensingHelper));
                    Diagnostics.TraceProvider.UnregisterTraceProvider();
                    return productStatus;
                }
                catch (Exception e)
                {
                    // Any other failure while reading the license passes the raw exception text
                    // through as the message.
                    productStatus.IsError = true;
                    productStatus.ErrorMessage = e.Message;
                    productStatus.VerifiedTime = System.DateTime.Now;
                    Diagnostics.TraceProvider.RegisterTraceProvider();
                    Diagnostics.TraceProvider.WriteTrace(e, typeof(LicensingHelper));
                    Diagnostics.TraceProvider.UnregisterTraceProvider();
                    return productStatus; //NO License
                }


                // A null license, with no exception thrown, goes to the corrupted-license result
                // at the end of this block.
                if (license != null)
                {
                    //Determine if the timer job has fired: The license has last verified time and
                    //the job has been failing from atleast 1 day.
                    if (license.Status != LicenseStatus.Expired)
                        if (DateTime.Now - license.LastVerifiedTimestamp > TimeSpan.FromDays(1))
                        {
                            // This check runs before the status switch. For any status other than
                            // Expired, a LastVerifiedTimestamp more than a day old overrides the
                            // rest. For example, an Active Full license stamped 25 hours ago
                            // returns this error, not success.
                            productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_TimerService_Stopped");
                            productStatus.IsError = true;
                            productStatus.VerifiedTime = System.DateTime.Now;
                            return productStatus;
                        }

                    // Every edition branch inside the cases below returns. A case's break is
                    // reached only when the edition is neither Full nor Trial, and control then
                    // falls to the corrupted-license result after the switch.
                    switch (license.Status)
                    {
                        #region Case Active

                        case LicenseStatus.Active:
                            {
                                // An active license starts as no error. Only the expired-trial
                                // path below sets it back to an error.
                                productStatus.IsError = false;
                                switch (license.Edition)
                                {
                                    // A full active license gives no error and an empty message.
                                    case LicenseEdition.Full:
                                        productStatus.ErrorMessage = string.Empty;
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;
                                    case LicenseEdition.Trial:
                                        // A trial with no expiration date is treated like an
                                        // unlimited license.
                                        Nullable<DateTime> trialEndDateTime = license.Expiration;
                                        if (trialEndDateTime == null) //No Expiration
                                        {
                                            productStatus.ErrorMessage = string.Empty;
                                            productStatus.VerifiedTime = System.DateTime.Now;
                                            return productStatus;
                                        }

                                        // The cast is safe here because the null case has already
                                        // returned. The result is the time left until expiration.
                                        TimeSpan trialDuration =
                                            (TimeSpan)(license.Expiration - DateTime.Now);

                                        // TimeSpan.Days drops the fraction toward zero, so only a
                                        // trial that ended at least a whole day ago counts as
                                        // expired. One that ended 10 hours ago gives Days = 0 and
                                        // is still reported as active with 0 days left.
                                        if (trialDuration.Days < 0) //Trial Expired
                                        {
                                            productStatus.IsError = true;
                                            productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_trialExpired_Message");
                                            productStatus.VerifiedTime = System.DateTime.Now;
                                            return productStatus;
                                        }
                                        string msgTrialDays = Utilities.GetLocalizedString("msg_trial_Message");
                                        // The localized text holds the placeholder "XX", replaced
                                        // by the whole days left in invariant digits. For example,
                                        // 3.5 days to expiration shows 3.
                                        productStatus.ErrorMessage = msgTrialDays.Replace("XX", trialDuration.Days.ToString(CultureInfo.InvariantCulture));
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;
                                }
                                break;
                            }

                        #endregion

                        #region Case Expired

                        // An expired license is always an error. The edition only picks the
                        // message, and this status skips the timer-stamp check above.
                        case LicenseStatus.Expired:
                            {
                                productStatus.IsError = true;
                                switch (license.Edition)
                                {
                                    case LicenseEdition.Full:
                                        productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_FullExpired_Message");
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;

                                    case LicenseEdition.Trial:
                                        productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_trialExpired_Message");
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;
                                }
                                break;
                            }

                        #endregion

                        #region Case FarmConfigurationChanged

                        // A license whose farm configuration changed is always an error, with a
                        // message chosen by edition.
                        case LicenseStatus.FarmConfigurationChanged:
                            {
                                productStatus.IsError = true;
                                switch (license.Edition)
                                {
                                    case LicenseEdition.Full:
                                        productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_Full_FarmConfiguraionChanged");
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;
                                    case LicenseEdition.Trial:
                                        productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_trial_FarmConfiguraionChanged");
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;
                                }
                                break;
                            }

                        #endregion

                        #region Case NotActivated

                        // A license not yet activated is allowed for TrialPeriod days from the
                        // date its key was uploaded, counted in whole days.
                        case LicenseStatus.NotActivated:
                            {
                                productStatus.IsError = false;
                                switch (license.Edition)
                                {
                                    case LicenseEdition.Full:
                                        TimeSpan fullDuration =
                                            (TimeSpan)(DateTime.Now - license.KeyUploadedDate);

                                        // For example, with TrialPeriod 30 and the key uploaded
                                        // 12.7 days ago, Days is 12, so this branch is skipped and
                                        // 18 days remain. With 30 or more whole days elapsed, the
                                        // full license is reported expired.
                                        if (fullDuration.Days >= license.TrialPeriod) //Expired
                                        {
                                            productStatus.IsError = true;
                                            productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_FullExpired_Message");
                                            productStatus.VerifiedTime = System.DateTime.Now;
                                            return productStatus;
                                        }

                                        // The remaining days are always at least 1 here, because
                                        // the branch above catches the case where elapsed days
                                        // reach TrialPeriod.
                                        int fulrDaysRemaining = (int)license.TrialPeriod - fullDuration.Days;
                                        string msgFullDaysRemaining = Utilities.GetLocalizedString("msg_Licence_Full_NotActivated");
                                        productStatus.ErrorMessage = msgFullDaysRemaining.Replace("XX", fulrDaysRemaining.ToString(CultureInfo.InvariantCulture));
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;

                                    case LicenseEdition.Trial:
                                        TimeSpan trialDuration =
                                            (TimeSpan)(DateTime.Now - license.KeyUploadedDate);

                                        // A trial edition follows the same day count against
                                        // TrialPeriod as the full edition, but uses the trial
                                        // messages.
                                        if (trialDuration.Days >= license.TrialPeriod) //Expired
                                        {
                                            productStatus.IsError = true;
                                            productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_trialExpired_Message");
                                            productStatus.VerifiedTime = System.DateTime.Now;
                                            return productStatus;
                                        }

                                        int trialDaysRemaining = (int)license.TrialPeriod - trialDuration.Days;
                                        string msgtrialDaysRemaining = Utilities.GetLocalizedString("msg_trial_Message");
                                        productStatus.ErrorMessage = msgtrialDaysRemaining.Replace("XX", trialDaysRemaining.ToString(CultureInfo.InvariantCulture));
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;

                                }
                                break;
                            }

                        #endregion

                        #region Case NotActivatedAndExpired

                        // This status is handled the same way as NotActivated. The outcome depends
                        // only on whole days since the key upload compared with TrialPeriod, so
                        // the status alone does not force an error.
                        case LicenseStatus.NotActivatedAndExpired:
                            {
                                productStatus.IsError = false;
                                switch (license.Edition)
                                {
                                    case LicenseEdition.Full:
                                        TimeSpan fullDuration =
                                            (TimeSpan)(DateTime.Now - license.KeyUploadedDate);

                                        if (fullDuration.Days >= license.TrialPeriod) //Trial Expired
                                        {
                                            productStatus.IsError = true;
                                            productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_FullExpired_Message");
                                            productStatus.VerifiedTime = System.DateTime.Now;
                                            return productStatus;
                                        }

                                        int fullDaysRemaining = (int)license.TrialPeriod - fullDuration.Days;
                                        string msgFullDaysRemaining = Utilities.GetLocalizedString("msg_Licence_Full_NotActivated");
                                        productStatus.ErrorMessage = msgFullDaysRemaining.Replace("XX", fullDaysRemaining.ToString(CultureInfo.InvariantCulture));
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;

                                    case LicenseEdition.Trial:
                                        TimeSpan trialDuration =
                                            (TimeSpan)(DateTime.Now - license.KeyUploadedDate);

                                        if (trialDuration.Days >= license.TrialPeriod) //Trial Expired
                                        {
                                            productStatus.IsError = true;
                                            productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_trialExpired_Message");
                                            productStatus.VerifiedTime = System.DateTime.Now;
                                            return productStatus;
                                        }

                                        // For example, with TrialPeriod 15 and 4 whole days since
                                        // upload, the trial message shows 11.
                                        var trialDaysRemaining = (int)license.TrialPeriod - trialDuration.Days;
                                        var msgTrialDaysRemaining = Utilities.GetLocalizedString("msg_trial_Message");
                                        productStatus.ErrorMessage = msgTrialDaysRemaining.Replace("XX", trialDaysRemaining.ToString(CultureInfo.InvariantCulture));
                                        productStatus.VerifiedTime = System.DateTime.Now;
                                        return productStatus;
                                }
                                break;
                            }

                        #endregion

                        // Any status not handled above is reported as a corrupted license.
                        default:
                            productStatus.IsError = true;
                            productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_Error_License_Corrupted");
                            productStatus.VerifiedTime = System.DateTime.Now;
                            return productStatus;
                    }

                    // Reached when a status case breaks out because its edition was neither Full
                    // nor Trial.
                    productStatus.IsError = true;
                    productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_Error_License_Corrupted");
                    productStatus.VerifiedTime = System.DateTime.Now;
                    return productStatus;
                }
               
                // Reached only when the license read returned null without throwing.
                productStatus.IsError = true;
                productStatus.ErrorMessage = Utilities.GetLocalizedString("msg_Error_License_Corrupted");
                productStatus.VerifiedTime = System.DateTime.Now;
                return productStatus;
            }
            //licensing verification not necessary. return that license information is not populated.
            //licensing verification frequency has not yet elapsed and not farm configuration changed.            
            return productStatus;
        }

        /// <summary>
        /// Code-access security demands object-model and impersonation rights from callers before
        /// either of these property-bag methods runs.
        /// </summary>
        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        [SharePointPermission(SecurityAction.Demand, Impersonate = true)]
        internal static ProductStatusInformation ReadProductStatus()
        {
            ProductStatusInformation productStatus = null;

            // The site URL and web ID come from SPContext.Current, so this must be called inside a
            // SharePoint request. The web is reopened through a new SPSite that is disposed when
            // the using blocks end.
            string siteurl = Microsoft.SharePoint.SPContext.Current.Site.Url;
            Guid webid = Microsoft.SharePoint.SPContext.Current.Web.ID;
            using (SPSite adminSite = new SPSite(siteurl))
            {
                using (SPWeb adminWeb = adminSite.OpenWeb(webid))
                {
                    // This first object is replaced in both branches below, so a missing or empty
                    // property always gives a default-constructed status.
                    productStatus = new ProductStatusInformation();

                    string propertyBagStatusKey =
                       Constants.PropertyBagLicenseInfoKey;

                    string encProductStatus = string.Empty;
                    //Check if the Status flag is already set in the PropertyBag
                    if (adminWeb.Properties.ContainsKey(propertyBagStatusKey))
                    {
                        // The stored value is encrypted text written by StoreProductStatus.
                        encProductStatus =
                            adminWeb.Properties[propertyBagStatusKey];
                    }

                    //If the status flag is already in the PropertyBag
                    if (!string.IsNullOrEmpty(encProductStatus))
                    {
                        //Decrypt the product status string
                        string prodStatusString =
                            Cryptography.Decrypt(encProductStatus);

                        // The decrypted text is parsed by the string constructor, which must
                        // accept the format produced by ProductStatusInformation.ToString.
                        productStatus =
                            new ProductStatusInformation(prodStatusString);
                    }
                    else
                    {
                        productStatus = new ProductStatusInformation();
                    }
                }
            }

            return productStatus;
        }

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        [SharePointPermission(SecurityAction.Demand, Impersonate = true)]
        internal static void StoreProductStatus(ProductStatusInformation value)
        {
            // The site is opened with the system account's token, so the property write is not
            // limited by the current user's rights. The caller owns the returned SPSite, and the
            // using block disposes it.
            using (SPSite site = GetElevatedSite(SPContext.Current.Web.Url))
            {

                string siteurl = Microsoft.SharePoint.SPContext.Current.Site.Url;
                Guid webid = Microsoft.SharePoint.SPContext.Current.Web.ID;
                // The same web as the current context is opened by its ID inside the elevated
                // site, so the status is stored on the web that ReadProductStatus later reads.
                using (SPWeb web = site.OpenWeb(webid))
                {
                    //Encrypt the status string
                    string encLicenseStatus =
                         Cryptography.Encrypt(value.ToString());

                    //Store the status in the Web Bag
                    web.AllowUnsafeUpdates = true;
                    // An existing key is overwritten; otherwise it is added. Either way, the bag
                    // holds one encrypted status per web.
                    if (web.Properties.ContainsKey(Constants.PropertyBagLicenseInfoKey))
                    {
                        web.Properties[Constants.PropertyBagLicenseInfoKey] = encLicenseStatus;
                    }
                    else
                    {
                        web.Properties.Add(Constants.PropertyBagLicenseInfoKey,
                                       encLicenseStatus);
                    }
                    // The property bag must be saved with Properties.Update before web.Update.
                    // AllowUnsafeUpdates is turned back off afterwards.
                    web.Properties.Update();
                    web.Update();
                    web.AllowUnsafeUpdates = false;
                }
            }
        }

      

        /// <summary>
        /// Returns the site's system-account token. It first tries reading the token directly as
        /// the current user.
        /// </summary>
        private static SPUserToken GetSystemToken(SPSite site)
        {
            // With CatchAccessDeniedException off, a denied read throws
            // UnauthorizedAccessException here instead of being handled by SharePoint, which lets
            // the catch below run.
            site.CatchAccessDeniedException = false;
            try
            {
                return site.SystemAccount.UserToken;   // will throw UnauthorizedAccessException if user don't have rights to do this
            }
            catch (UnauthorizedAccessException)
            {
                SPUserToken sysToken = null;
                // In the fallback, the site is reopened by ID under elevated privileges and the
                // token is read there. Only the token leaves the delegate, and the elevated site
                // is disposed inside it.
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    using (SPSite elevatedsite = new SPSite(site.ID))
                    {                      
                        sysToken = elevatedsite.SystemAccount.UserToken;                   
                    }
                });
                return sysToken;
            }
        }

        /// <summary>
        /// Opens a temporary site from the URL only to get its ID and the system token. The
        /// returned SPSite is a new instance under that token, while the temporary one is disposed
        /// on return.
        /// </summary>
        private static SPSite GetElevatedSite(string url)
        {
            using (SPSite site = new SPSite(url))
            {
                SPUserToken sysToken = GetSystemToken(site);
                return new SPSite(site.ID, sysToken);
            }
        }
    }
}
