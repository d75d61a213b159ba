/*
 * Runs the annual in-app subscription flow through the billing plugin and reports results as
 * user-facing French messages. Purchase runs on a pool thread, picks a real store purchase or a
 * fake one, then switches to the UI thread to update the page and show a dialog. A real purchase
 * connects, buys, then validates: the store token (on iOS, an id taken from the base64 receipt)
 * goes to the account server with the store name, and on Android the transaction is then
 * finalized. ValidatePendingPurchase and RestoreIosPurchases reuse the same validation for
 * subscriptions already owned. Errors travel as strings, with null meaning success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Classic.pages;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;
using Plugin.InAppBilling;

namespace Classic.tools
{
    public static class StoreBillingTool
    {
        /// <summary>
        /// Product id sent to the store and used to recognise the annual subscription among owned
        /// purchases.
        /// </summary>
        private const string AnnualSubId = "annual_subscription";

        /// <summary>
        /// Store names passed to the account server; the fake path always sends the Android one.
        /// </summary>
        private const string ANDROID_STORE_STRING = "google";
        private const string IOS_STORE_STRING = "apple";

        /// <summary>
        /// Returns void, so callers cannot await it; the outcome reaches the user only through the
        /// dialog shown at the end. isFake skips the store entirely and registers a made-up token
        /// with the server.
        /// </summary>
        public static async void Purchase(BasePage basePage, bool isFake=false)
        {
            await Task.Run(async () =>
            {
                // res ends up null on success, or holding the reason appended to the failure text.
                string res;
                // When this condition holds, no purchase is attempted and the account message
                // becomes the failure reason.
                if (!BasePage.Connector.IsNotLicencieIdentified)
                {
                    res = "Vous devez être connecté à votre compte pour pouvoir vous abonner.";
                }
                else
                {
                    // The fake token is built from the device's unique id, for example fake_token_
                    // followed by that id; in both branches a null result is read as success.
                    string error = await (isFake ? PurchaseFakeSubscription(BasePage.Connector.AccountInfo.Identifier, BasePage.Connector.AccountInfo.Password, "fake_token_" + BasePage.PlatformDependant.UniqueId) :
                        PurchaseSubscription(BasePage.Connector.AccountInfo.Identifier, BasePage.Connector.AccountInfo.Password, AnnualSubId));
                    res = error;
                }

                // Page and dialog calls are marshalled back to the UI thread because this block
                // runs on a thread-pool thread.
                PlatformDependant.RunOnUiThread(() =>
                {
                    if (res == null)
                    {
                        // Only a null result counts as success and triggers the subscribed UI
                        // update.
                        basePage.SubscriptionPurchasedUiUpdate(BasePage.Connector.AccountInfo.Identifier);
                    }

                    // Success and failure both show a dialog; on failure the specific reason
                    // follows the generic sentence.
                    string msg = res != null ? "L'abonnement n'a pas pu être effectué. " + res : "Vous êtes maintenant abonné à ClassiJeu.";
                    basePage.ShowDialog(TalreLia.dialogs.BaseOkDialog.NewInstance(msg, "purchase_result_dialog", true));

                    // The expired-subscription and pending-progress dialogs are closed whatever
                    // the result; the null-conditional calls skip dialogs not currently found.
                    basePage.FindDialogById("subscription_expired_dialog")?.Dismiss("", null);
                    basePage.FindDialogById("pending_subscription_progress_dialog")?.Dismiss("", null);
                });
            });
        }

        /// <summary>
        /// Returns null when the store purchase succeeds and validation passes, otherwise a
        /// user-facing reason; every path after the billing instance is taken disconnects in
        /// finally.
        /// </summary>
        private static async Task<string> PurchaseSubscription(string identifier, string password, string productId)
        {
            if (!CrossInAppBilling.IsSupported)
            {
                return "Le système d'achats ne semble pas supporté par votre appareil.";
            }

            var billing = CrossInAppBilling.Current;
            try
            {
                bool connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return "L'appareil n'a pas pu se connecter au système d'achats.";
                }

                // A null purchase and any state other than Purchased are failures; a non-purchased
                // state is reported by its enum name.
                var purchase = await billing.PurchaseAsync(productId, ItemType.Subscription);
                if (purchase == null)
                {
                    return "Une erreur lors de la transaction est survenue.";
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    // Only a completed purchase reaches validation, whose null result is passed on
                    // as success.
                    var whatToValidate = await ValidatePurchase(identifier, password, purchase);
                    return whatToValidate;
                }
                else
                {
                    return "L'achat est dans l'état " + purchase.State + ".";
                }
            }
            catch (InAppBillingPurchaseException ex)
            {
                // Four known store errors get tailored messages, with the store name picked by
                // platform; any other error falls back to the exception message.
                string toReturn = ex.PurchaseError switch
                {
                    PurchaseError.AppStoreUnavailable => (PlatformTool.IsAndroid ? "Le Play Store" : "L'App Store") + " semble indisponible, veuillez réessayer plus tard.",
                    PurchaseError.BillingUnavailable => "Le système d'achats semble indisponible, veuillez réessayer plus tard.",
                    PurchaseError.PaymentInvalid => "Le paiement est invalide, veuillez réessayer.",
                    PurchaseError.PaymentNotAllowed => "Le paiement ne semble pas activé/autorisé, veuillez réessayer.",
                    _ => ex.Message
                };
                Logger.Log("ERROR MakeAnnualSubscriptionPurchase: " + ex);
                return toReturn;
            }
            catch (Exception ex)
            {
                // Any other exception, including one thrown by StoreIdString on a platform that is
                // neither Android nor iOS, surfaces as its message.
                Logger.Log("ERROR MakeAnnualSubscriptionPurchase: " + ex);
                return ex.Message;
            }
            finally
            {
                // Disconnect runs on every path, including the early returns and both catches
                // above.
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Returns null on success or an error message: parsing the token can fail first, then the
        /// server can reject it, then on Android finalization can fail.
        /// </summary>
        private static async Task<string> ValidatePurchase(string identifier, string password, InAppBillingPurchase purchase)
        {
            Pair<string, string> parsedToken = ParsePurchaseToken(purchase.PurchaseToken);
            // A parse error stops here, so the server is never called without a token.
            if (parsedToken.first != null)
            {
                return parsedToken.first;
            }
            
            // The server receives the parsed token (raw outside iOS, the original transaction id
            // on iOS) plus the store name; only the error part of its result is used.
            var result = await AccountServerTool.SubscriptionPurchased(identifier, password, parsedToken.second, StoreIdString);
            var errorMessage = result.first;

            //do not handle results of finalized purchases in iOS with this function (there's no such functions in the interface)
            if (errorMessage == null && PlatformTool.IsAndroid)
            {
                // hasFinalized is true when any finalize result reports false, so one such
                // transaction turns a server-accepted purchase into an error.
                bool hasFinalized = (await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.TransactionIdentifier)).Any(t => t.Item2 == false);
                if (hasFinalized)
                {
                    errorMessage = "La validation de l'achat a échouée.";
                }
            }
            
            return errorMessage;
        }

        /// <summary>
        /// The pair carries an error first and a token second; outside iOS the token passes through
        /// unchanged with no error.
        /// </summary>
        private static Pair<string, string> ParsePurchaseToken(string purchaseToken)
        {
            if (!PlatformTool.IsIos)
            {
                return new Pair<string, string>(null, purchaseToken);
            }

            return ParseIosReceipt(purchaseToken);
        }

        /// <summary>
        /// Unwraps the iOS receipt in two base64 layers: decode the receipt, read purchase-info
        /// from it, decode that, then read original-transaction-id. Each step returns an error pair
        /// on failure, so the second element is non-null only on success.
        /// </summary>
        private static Pair<string, string> ParseIosReceipt(string receipt)
        {
            // receipt is in base64 -> https://developer.apple.com/forums/thread/130837
            // so says stackoverflow https://stackoverflow.com/a/43360219

            // for decoding, see https://developer.xamarin.com/api/member/System.Convert.FromBase64String/p/System.String/
            // and https://stackoverflow.com/questions/9098706/how-do-i-convert-base64-to-string-in-c#9098719

            Logger.Log("Base receipt: '" + receipt + "'");
            
            // base64 decode receipt
            string decodedReceipt;
            try
            {
                decodedReceipt = Encoding.UTF8.GetString(System.Convert.FromBase64String(receipt));
                Logger.Log("decodedReceipt: '" + decodedReceipt + "'");
            }
            catch (Exception e)
            {
                return new Pair<string, string>("Le reçu est invalide.\nReçu : " + receipt + "\nErreur : " + e, null);
            }
            
            // read purchaseInfo
            string purchaseInfo;
            try
            {
                purchaseInfo = GetReceiptValue(decodedReceipt, "purchase-info");
                Logger.Log("purchaseInfo: '" + purchaseInfo + "'");
                // Null, empty or whitespace values count as missing, so a receipt without the key
                // fails with a specific message.
                if (string.IsNullOrWhiteSpace(purchaseInfo))
                {
                    return new Pair<string, string>("Le reçu est invalide.\nErreur lors de la récupération de 'purchase-info'.", null);
                }
            }
            catch (Exception e)
            {
                return new Pair<string, string>("Le reçu est invalide.\nErreur : " + e, null);
            }
            
            // base64 decode purchaseInfo
            string decodedPurchaseInfo;
            try
            {
                decodedPurchaseInfo = Encoding.UTF8.GetString(Convert.FromBase64String(purchaseInfo));
                Logger.Log("decodedPurchaseInfo: '" + decodedPurchaseInfo + "'");
            }
            catch (Exception e)
            {
                return new Pair<string, string>("Le reçu est invalide.\nPurchaseInfo: " + purchaseInfo + "\nErreur : " + e, null);
            }
            
            // read originalTransactionId
            try
            {
                string originalTransactionId = GetReceiptValue(decodedPurchaseInfo, "original-transaction-id");
                Logger.Log("originalTransactionId: '" + originalTransactionId + "'");
                
                if (string.IsNullOrWhiteSpace(originalTransactionId))
                {
                    return new Pair<string, string>("Le reçu est invalide.\nErreur lors de la récupération de 'original-transaction-id'.", null);
                }
                
                return new Pair<string, string>(null, originalTransactionId);
            }
            catch (Exception e)
            {
                return new Pair<string, string>("Le reçu est invalide.\nErreur : " + e, null);
            }
        }

        /// <summary>
        /// Reads a value from text of the form { "key" = "value"; } by stripping braces, semicolons
        /// and " = ", splitting on quotes and dropping blank pieces. For { "a" = "b"; } the pieces
        /// become a, b, so key a yields b. Keys are matched only at even positions, so pieces must
        /// alternate key and value; a missing key yields null.
        /// </summary>
        private static string GetReceiptValue(string receipt, string key)
        {
            // adjust receipt to list key value pairs
            receipt = receipt.Replace("{", "").Replace("}", "").Replace(";", "").Replace(" = ", "");
            Logger.Log("Adjusted receipt: '" + receipt + "'");
            
            // split receipt into key value pairs
            List<string> keyValues = receipt.Split(new string[] { "\"" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            Logger.Log("keyValues: '" + String.Join("|", keyValues) + "'");
            
            // remove whitespaces
            for (int i = keyValues.Count - 1; i >= 0; i--)
            {
                if (string.IsNullOrWhiteSpace(keyValues[i]))
                {
                    keyValues.RemoveAt(i);
                }
            }
            Logger.Log("keyValues spaces removed: '" + String.Join("|", keyValues) + "'");
            
            // find key
            for (int i = 0; i < keyValues.Count; i+=2)
            {
                // If the key is the last piece, keyValues[i + 1] throws; the try blocks in
                // ParseIosReceipt turn that into an invalid-receipt error.
                if (keyValues[i].Equals(key))
                {
                    return keyValues[i + 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Registers a token with the server without going through any store, always labelled as
        /// the Android store; returns only the server's error part.
        /// </summary>
        private static async Task<string> PurchaseFakeSubscription(string identifier, string password, string purchaseToken)
        {
            var resultMessage = await Task.Run(async () =>
            {
                var result = await AccountServerTool.SubscriptionPurchased(identifier, password, purchaseToken, ANDROID_STORE_STRING);
                return result;
            });
            return resultMessage.first;
        }
        
        /// <summary>
        /// Throws ArgumentOutOfRangeException on a platform that is neither Android nor iOS.
        /// </summary>
        private static string StoreIdString => PlatformTool.IsAndroid ? ANDROID_STORE_STRING : PlatformTool.IsIos ? IOS_STORE_STRING : throw new ArgumentOutOfRangeException();

        /// <summary>
        /// Checks for an annual subscription already owned on the device; the bool says whether
        /// validation was attempted and the string holds any error. Only an Android purchase not
        /// yet acknowledged is validated, so one unacknowledged annual purchase gives (true, null)
        /// once validation succeeds.
        /// </summary>
        public static async Task<Pair<bool, string>> ValidatePendingPurchase(string identifier, string password)
        {
            if (!CrossInAppBilling.IsSupported)
            {
                return new Pair<bool, string>(false, "Le système d'achats ne semble pas supporté par votre appareil.");
            }

            var billing = CrossInAppBilling.Current;
            try
            {
                bool connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return new Pair<bool, string>(false, "L'appareil n'a pas pu se connecter au système d'achats.");
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
                if (purchases != null)
                {
                    if (purchases.Any(p => p.ProductId == AnnualSubId))
                    {
                        if (!purchases.Any())
                        {
                            //if there are not purchases, treat as if there is nothing different in purchases
                            return new Pair<bool, string>(false, null);
                        }

                        // More than one owned subscription is an error, counting every
                        // subscription purchase returned, not only annual ones.
                        if (purchases.Count() > 1)
                        {
                            return new Pair<bool, string>(false, "Plusieurs abonnements actifs (" + purchases.Count() + ") ont été détectés sur cette appareil. Veuillez contacter l'Association Exemple.");
                        }

                        var firstPurchase = purchases.First();
                        string errorMessage = null;
                        bool processed = false;
                        //Android isAcknowledged: (https://developer.android.com/google/play/billing/integrate#processing-purchases)
                        // To acknowledge that the item was delivered, call the Google Play Billing Library's acknowledgePurchase() or consumeAsync()
                        // only after considering the following:
                        // For one-time or rental purchases: Verify that the order ID hasn't appeared before.
                        // To help you verify that you have not processed the purchase before,
                        // you can consider saving the order IDs for known purchases on your server.
                        // Note that, in the Google Play environment, test purchases have distinct
                        // order IDs such as GPA.1234-5678-9012-34567..test.

                        if (PlatformTool.IsAndroid && firstPurchase.IsAcknowledged == false)
                        {
                            //try to validate the purchase with the server
                            //see https://developer.android.com/google/play/billing/security#android
                            errorMessage = await ValidatePurchase(identifier, password, firstPurchase);
                            // processed tells the caller a validation was attempted, even when
                            // errorMessage reports that it failed.
                            processed = true;
                        }

                        // Already acknowledged purchases, and any iOS purchase, return (false,
                        // null) here.
                        return new Pair<bool, string>(processed, errorMessage);
                    }
                }

                // A null list, or one with no annual subscription, gives (false, null): nothing to
                // process.
                return new Pair<bool, string>(false, null);
            }
            catch (InAppBillingPurchaseException ex)
            {
                // Same mapping as in PurchaseSubscription, except that unknown errors fall back to
                // the full exception text.
                string toReturn = ex.PurchaseError switch
                {
                    PurchaseError.AppStoreUnavailable => (PlatformTool.IsAndroid ? "Le Play Store" : "L'App Store") + " semble indisponible, veuillez réessayer plus tard.",
                    PurchaseError.BillingUnavailable => "Le système d'achats semble indisponible, veuillez réessayer plus tard.",
                    PurchaseError.PaymentInvalid => "Le paiement est invalide, veuillez réessayer.",
                    PurchaseError.PaymentNotAllowed => "Le paiement ne semble pas activé/autorisé, veuillez réessayer.",
                    _ => ex.ToString()
                };
                Logger.Log("ERROR RestoreAnnualSubscriptionPurchase: " + ex);
                return new Pair<bool, string>(false, toReturn);
            }
            catch (Exception ex)
            {
                Logger.Log("ERROR RestoreAnnualSubscriptionPurchase: " + ex);
                return new Pair<bool, string>(false, ex.Message);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Looks for a purchase that the server accepts and that the protection check then reports
        /// as Subscribed; the first such purchase gives (true, null). If none qualify, or none are
        /// owned, the result is (false, null); only connection and store errors produce a message.
        /// </summary>
        public static async Task<Pair<bool, string>> RestoreIosPurchases(string identifier, string password)
        {
            if (!CrossInAppBilling.IsSupported)
            {
                return new Pair<bool, string>(false, "Le système d'achats ne semble pas supporté par votre appareil.");
            }

            var billing = CrossInAppBilling.Current;
            try
            {
                bool connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return new Pair<bool, string>(false, "L'appareil n'a pas pu se connecter au système d'achats.");
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
                if (purchases != null)
                {
                    if (purchases.Any(p => p.ProductId == AnnualSubId))
                    {   
                        // Each owned subscription purchase is validated in turn, not only annual
                        // ones; a failed validation is skipped and the loop moves on.
                        foreach (var purchase in purchases)
                        {
                            // validate with server
                            var validatePurchaseErrorMessage = await ValidatePurchase(identifier, password, purchase);
                            if (validatePurchaseErrorMessage == null)
                            {
                                // we need to check the LicencieProtection
                                // we need to check notLicencieProtection to be able to check if lastExpirationDate is expired
                                var checkLicencieResult = SecurityTool.CheckLicencieOrNotLicencieProtection(identifier, true);
                                // A server-accepted purchase counts only if the protection check
                                // reports no error and a Subscribed state; any other outcome moves
                                // on to the next purchase.
                                if (checkLicencieResult.first == null && checkLicencieResult.second == MenuPage.SubscriptionState.Subscribed)
                                {
                                    return new Pair<bool, string>(true, null);
                                }
                            }
                            
                        }
                        // Reached when no purchase passed both checks.
                        return new Pair<bool, string>(false, null);
                    }
                }
                
                //there are no purchases, let's treat if as if there are no new purchases
                return new Pair<bool, string>(false, null);
            }
            catch (InAppBillingPurchaseException ex)
            {
                string toReturn = ex.PurchaseError switch
                {
                    PurchaseError.AppStoreUnavailable => (PlatformTool.IsAndroid ? "Le Play Store" : "L'App Store") + " semble indisponible, veuillez réessayer plus tard.",
                    PurchaseError.BillingUnavailable => "Le système d'achats semble indisponible, veuillez réessayer plus tard.",
                    PurchaseError.PaymentInvalid => "Le paiement est invalide, veuillez réessayer.",
                    PurchaseError.PaymentNotAllowed => "Le paiement ne semble pas activé/autorisé, veuillez réessayer.",
                    _ => ex.ToString()
                };
                Logger.Log("ERROR RestoreAnnualSubscriptionPurchase: " + ex);
                return new Pair<bool, string>(false, toReturn);
            }
            catch (Exception ex)
            {
                Logger.Log("ERROR RestoreAnnualSubscriptionPurchase: " + ex);
                return new Pair<bool, string>(false, ex.Message);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }
    }
}
