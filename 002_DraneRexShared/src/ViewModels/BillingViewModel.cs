/*
 * Wraps the cross-platform in-app billing plugin so the app can load store products, buy them and
 * mirror store purchases into the local purchases table and MenuManager's in-memory list. Every
 * store call first goes through GetConnected, which sets _billing from CrossInAppBilling.Current
 * and opens a connection. Each public flow then closes the connection in a finally block. Init and
 * RestorePurchases fetch product info and the user's purchases, and RecreateLocalPurchases
 * rebuilds the local rows when counts disagree. PurchaseProduct records a bought item through
 * ProcessSucessfulPurchase and InsertNewLocalPurchase. Results and errors reach the UI only
 * through the BillingMessage event.
 */
using Plugin.InAppBilling;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using static DraneRex.Shared.Interfaces.ThisDevice;
using DraneRex.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DraneRex.Shared.ViewModels
{
	public class BillingViewModel
	{
		private const string GENERAL_ERROR = "There was a general error trying to make a purchase. ";
		private const string TRY_AGAIN = "Please try again later.";
		public event EventHandler<BillingMessageEventArgs> BillingMessage;
		private IInAppBilling _billing;
		private readonly bool _quitIABActivityAfterMessage = true;
		/// <summary>
		/// Replaced in the constructor by the product IDs from MenuManager's product content, so
		/// its length follows that content rather than the initial 4.
		/// </summary>
		private readonly string[] _billingProductIds = new string[4];
		private IEnumerable<InAppBillingPurchase> _storePurchases;
		private IEnumerable<InAppBillingProduct> _storeProducts;
		private readonly List<LocalProduct> _productContent = new List<LocalProduct>();
		private readonly List<BillableProduct> _billableProducts = new List<BillableProduct>();
		/// <summary>
		/// The offer fields below keep these defaults until GetBillingOffers overwrites them from
		/// store product data.
		/// </summary>
		public bool IsBigOfferAvailable { get; set; } = false;
		public string BigOfferTitle { get; set; } = "big offer title";
		public string BigOfferSubTitle { get; set; } = "big offer sub";
		public string BigOfferPrice { get; set; } = "$10.00";
		public string SmallOfferTitle { get; set; } = "Small offer title";
		public string SmallOfferSubTitle { get; set; } = "small offer sub";
		public string SmallOfferPrice { get; set; } = "$5.00";

		public BillingViewModel()
		{
			_productContent = MenuManager.GetProductContent();
			_billingProductIds = _productContent.Select(s => s.ProductId).ToArray();
		}

		public delegate void BillingMessageEventHandler(object sender, BillingMessageEventArgs e);

		public enum IABPurchasedVia
		{
			SIDE_BAR,
			MENU,
			PROGRESS,
			UNIT,
			GAME_INTRO
		}

		public enum IABProductTag
		{
			ALL,
			REMOVEADS
		}

		public async Task<bool> RestorePurchases(bool showMessage = true)
		{
			bool result = false;
			// The debug bypass returns false without contacting the store or raising a message.
			if (MainConfig.Debug.IsBypassRestore)
				return result;
			if (CrossInAppBilling.IsSupported == false)
			{
				if (showMessage)
					CreateBillingMessageEvent(ResourceHelper.GetStringResourceByKey("no_connection"));
				return false;
			}
			if (await GetConnected())
			{
				try
				{
					// Product info is read while the connection opened by GetConnected is still
					// open; GetStorePurchasesForUser then connects again and disconnects in its
					// own finally.
					_storeProducts = await _billing.GetProductInfoAsync(ItemType.InAppPurchase, _billingProductIds);
					_storePurchases = await this.GetStorePurchasesForUser();
					if (_storeProducts != null)
					{
						// The "restored" message depends only on product info being returned; any
						// exception skips it and leaves the result false, because the catch block
						// is empty.
						result = await RecreateLocalPurchases();
						if(showMessage)
							CreateBillingMessageEvent("Purchase(s) restored");
					}
				}
				catch (Exception)
				{

				}
				finally
				{
					await _billing.DisconnectAsync();
				}
			}
			else
			{
				if (showMessage)
					CreateBillingMessageEvent(ResourceHelper.GetStringResourceByKey("no_connection"));
			}
			return result;
		}

		public async Task<bool> Init()
		{
			bool result = false;
			if (CrossInAppBilling.IsSupported == false)
			{
				CreateBillingMessageEvent(ResourceHelper.GetStringResourceByKey("no_connection"));
				return false;
			}
			if (await GetConnected())
			{
				// Once connected the result is true, even if fetching products fails afterwards;
				// failures only raise a "no_connection" message.
				result = true;
				try
				{
					_storeProducts = await _billing.GetProductInfoAsync(ItemType.InAppPurchase, _billingProductIds);
					_storePurchases = await this.GetStorePurchasesForUser();
					if (_storeProducts != null)
					{
						await RecreateLocalPurchases();
						// Pairs each local product with the store product of the same ProductId;
						// only matches produce a BillableProduct, and a store purchase for that ID
						// marks it as bought and copies its state.
						foreach (LocalProduct pc in _productContent)
						{
							foreach (InAppBillingProduct b in _storeProducts)
							{
								if (pc.ProductId == b.ProductId)
								{
									BillableProduct bp = new BillableProduct
									{
										Description = b.Description,
										LocalizedPrice = b.LocalizedPrice,
										Name = b.Name,
										ProductId = b.ProductId,
										MicrosPrice = b.MicrosPrice,
										CurrencyCode = b.CurrencyCode
									};
									if (_storePurchases != null)
									{
										InAppBillingPurchase p = _storePurchases.FirstOrDefault(p => p.ProductId == pc.ProductId);
										if (p != null)
										{
											bp.State = p.State.ToString();
											bp.IsPurchasedInStore = true;
										}
									}
									_billableProducts.Add(bp);
								}
							}
						}					
					}
					else
					{
						CreateBillingMessageEvent(ResourceHelper.GetStringResourceByKey("no_connection"));
					}
				}
				catch (Exception)
				{
					CreateBillingMessageEvent(ResourceHelper.GetStringResourceByKey("no_connection"));
				}
				finally
				{
					await _billing.DisconnectAsync();
				}
			}
			else
			{
				CreateBillingMessageEvent(ResourceHelper.GetStringResourceByKey("no_connection"));
			}
			return result;
		}

		private async Task<bool> RecreateLocalPurchases()
		{

			if (_storePurchases != null)
			{
				List<LocalPurchase> localPurchases = MenuManager.GetLocalPurchases();
				// The local table holds one "Free" row besides the store purchases. For example, 2
				// store purchases and 3 local rows count as in sync, so nothing changes; with 3
				// store purchases and 3 local rows, every non-Free row is deleted and all 3 store
				// purchases are inserted again.
				if (_storePurchases.Count() != localPurchases.Count - 1) // The free purchase is stored in DB as well as the IAB purchases
				{
					await DeleteLocalPurchasesFromDb();
					foreach (InAppBillingPurchase bp in _storePurchases)
					{
						await InsertNewLocalPurchase(bp);
					}
				}
			}
			// Always returns true, whether or not a rebuild happened.
			return true;
		}

		public void GetBillingOffers()
		{
			if (!AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsAnalyticsLoggedFirstIABScreenViaProgress))
			{
				Unit unit = MenuManager.GetUnit(0);
				if (unit != null)
					_ = unit.IsPlayable;
			}
			if (_storePurchases != null)
			{
				List<LocalPurchase> localPurchases = MenuManager.GetLocalPurchases();
				LocalPurchase cpp = localPurchases.Where(p => p.CourseId == MenuManager.CourseId).FirstOrDefault();
				if (cpp == null || !MainConfig.Debug.IsCompleteAppPurchasedDebug)
				{
					// The small offer is the product for the current MenuManager.CourseId.
					LocalProduct product = _productContent.Where(p => p.CourseId == MenuManager.CourseId).FirstOrDefault();
					InAppBillingProduct p = _storeProducts.Where(s => s.ProductId == product.ProductId).FirstOrDefault();
					if (p != null)
					{
						string nt = p.Name;
						int i = nt.IndexOf("(");
						// The title is the store name up to the character before "(". For example,
						// "Grammar Pack (App)" has "(" at index 13, so Substring(0, 12) gives
						// "Grammar Pack".
						SmallOfferTitle = nt.Substring(0, i - 1);
						SmallOfferSubTitle = p.Description;
						SmallOfferPrice = p.LocalizedPrice;
					}
				}
				LocalPurchase bmp = localPurchases.Where(p => p.Tag == IABProductTag.ALL.ToString()).FirstOrDefault();
				// The big offer is the product tagged ALL; it is shown when no local purchase
				// carries that tag, or when the debug flag forces the button.
				if (bmp == null || MainConfig.Debug.IsForceShowPurchaseButton)
				{
					LocalProduct product = _productContent.Where(p => p.Tag == IABProductTag.ALL.ToString()).FirstOrDefault();
					InAppBillingProduct p = _storeProducts.Where(s => s.ProductId == product.ProductId).FirstOrDefault();
					string nt = p.Name;
					int i = nt.IndexOf("(");
					BigOfferTitle = nt.Substring(0, i - 1);
					BigOfferSubTitle = p.Description;
					BigOfferPrice = p.LocalizedPrice;
					IsBigOfferAvailable = true;
				}
			}

		}

		public int GetLocalPurchasesCount()
		{
			return MenuManager.GetLocalPurchasesCount();
		}

		public List<BillableProduct> GetBillableProductList()
		{
			return _billableProducts;
		}

		private LocalProduct GetProductInfo(string productId)
		{
			LocalProduct product = _productContent.FirstOrDefault(p => p.ProductId == productId);
			// A product with AssociatedProductId above 0 is swapped for the product whose Id
			// equals that value. The purchase is then stored under that product's ProductId,
			// CourseId and Tag.
			if (product.AssociatedProductId > 0)
			{
				int associatedProductId = product.AssociatedProductId;
				product = _productContent.FirstOrDefault(p => p.Id == associatedProductId);
			}
			return product;
		}

		public async Task<bool> PurchaseOffer(bool isBigOffer)
		{
			LocalProduct product;
			if (isBigOffer)
			{
				product = _productContent.Where(p => p.Tag == IABProductTag.ALL.ToString()).FirstOrDefault();
			}
			else
			{
				product = _productContent.Where(p => p.CourseId == MenuManager.CourseId).FirstOrDefault();
			}

			// The big offer buys the ALL-tagged product and the small offer buys the current
			// course's product; both go through PurchaseProduct.
			return await PurchaseProduct(product.ProductId);
		}

		public async Task<bool> PurchaseProduct(string productId)
		{
			bool sucess = false;
			// On the emulator flag the store is skipped and a fake Purchased record with token
			// "test" is processed as a real purchase.
			if(!MainConfig.Debug.IsEmulator)
			{ 
				if ((CrossInAppBilling.IsSupported == false) || (await GetConnected() == false))
				{
					CreateBillingMessageEvent(ResourceHelper.GetStringResourceByKey("no_connection"));
					return false;
				}
				// Buying anything is refused once a local purchase tagged ALL exists.
				if(MenuManager.GetLocalPurchases().Where(p=>p.Tag == IABProductTag.ALL.ToString()).FirstOrDefault() != null)
				{
					CreateBillingMessageEvent("DraneRex Grammar has been purchased already. Thank you.");
					return false;
				}
				try
				{
					InAppBillingPurchase billingPurchase = await _billing.PurchaseAsync(productId, ItemType.InAppPurchase);
					if (billingPurchase == null)
					{
						CreateBillingMessageEvent(ResourceHelper.GetStringResourceByKey("transaction_failed"));
					}
					else if (billingPurchase.State == PurchaseState.Purchased)
					{
						// Only a purchase in the Purchased state is finalized; each finalize
						// result whose second item is true inserts the purchase locally and thanks
						// the user.
						var results = await CrossInAppBilling.Current.FinalizePurchaseAsync(billingPurchase.TransactionIdentifier);
						foreach (var r in results)
						{
							if (r.Item2 == true)
							{
								bool didInsert = await ProcessSucessfulPurchase(billingPurchase);
								sucess = didInsert;
								CreateBillingMessageEvent("Thank you for your purchase.");
							}
						}
					}
				}
				catch (InAppBillingPurchaseException purchaseEx)
				{
					string m = string.Empty;

					switch (purchaseEx.PurchaseError)
					{
						case PurchaseError.AppStoreUnavailable:
							m = ResourceHelper.GetStringResourceByKey("no_connection");
							break;
						case PurchaseError.BillingUnavailable:
							m = ResourceHelper.GetStringResourceByKey("no_connection");
							break;
						case PurchaseError.GeneralError:
							m = GENERAL_ERROR + TRY_AGAIN;
							break;
						case PurchaseError.InvalidProduct:
							m = "This is an invalid product. Please update your app to the latest version.";
							break;
						case PurchaseError.ItemUnavailable:
							m = "This product is currently unavailable. Please update your app to the latest version.";
							break;
						case PurchaseError.PaymentInvalid:
							m = ResourceHelper.GetStringResourceByKey("transaction_failed");
							break;
						case PurchaseError.PaymentNotAllowed:
							m = ResourceHelper.GetStringResourceByKey("transaction_failed");
							break;
					}
					// Errors not mapped above leave m empty, so the method returns false without a
					// message; the finally block still disconnects.
					if (string.IsNullOrWhiteSpace(m))
						return false;
					CreateBillingMessageEvent(m, _quitIABActivityAfterMessage);
				}
				catch (Exception)
				{
					CreateBillingMessageEvent(GENERAL_ERROR + TRY_AGAIN, _quitIABActivityAfterMessage);
				}
				finally
				{
					await _billing.DisconnectAsync();
				}
			}
			else
			{
				InAppBillingPurchase billingPurchase = new InAppBillingPurchase
				{
					ProductId = productId,
					State = PurchaseState.Purchased,
					ConsumptionState = ConsumptionState.NoYetConsumed,
					AutoRenewing = false,
					PurchaseToken = "test"
				};
				bool didInsert = await ProcessSucessfulPurchase(billingPurchase);
				sucess = didInsert;
			}
			return sucess;
		}

		private async Task<bool> ProcessSucessfulPurchase(InAppBillingPurchase billingPurchase)
		{
			bool didInsert = await this.InsertNewLocalPurchase(billingPurchase);
			LocalProduct product = _productContent.FirstOrDefault(p => p.ProductId == billingPurchase.ProductId);
			// Remove-ads purchases do not change course content. An ALL purchase unlocks
			// everything through UpdateCoursePurchasedContent(true), and any other purchase calls
			// it with false.
			if (product.Tag == IABProductTag.REMOVEADS.ToString())
				return didInsert;
			if (product.Tag == IABProductTag.ALL.ToString())
			{
				MenuManager.UpdateCoursePurchasedContent(true);
			}
			else
			{
				MenuManager.UpdateCoursePurchasedContent(false);
			}
			return didInsert;
		}

		/// <summary>
		/// Every caller in this class passes true or uses the default, so QuitIABActivity is always
		/// true here.
		/// </summary>
		private void CreateBillingMessageEvent(string message, bool quit = true)
		{
			BillingMessageEventArgs mea = new BillingMessageEventArgs
			{
				Message = message,
				QuitIABActivity = quit
			};
			BillingMessage?.Invoke(this, mea);
		}

		public class BillingMessageEventArgs : EventArgs
		{
			public string Message { get; set; }
			public bool QuitIABActivity { get; set; }
		}

		private async Task<IEnumerable<InAppBillingPurchase>> GetStorePurchasesForUser()
		{
			if (CrossInAppBilling.IsSupported)
			{
				try
				{
					// only do this if the store is available
					if (await this.GetConnected())
					{
						// Returns null when billing is unsupported, the connection fails or the
						// call throws; callers treat null as "no purchases known".
						return await _billing.GetPurchasesAsync(ItemType.InAppPurchase);
					}
				}
				catch (InAppBillingPurchaseException) { }
				catch (Exception) { }
				finally
				{
					await _billing.DisconnectAsync();
				}
			}

			return null;
		}

		private async Task<bool> DeleteLocalPurchasesFromDb()
		{
			// Only rows whose State differs from "Free" are removed, which keeps the free purchase
			// that RecreateLocalPurchases counts on.
			string[] bindingParamArray = { "Free" };
			DatabaseManager.AddSingleDatabaseQueryToList( 
				new DatabaseQuery { 
					Args = bindingParamArray, 
					Query = $"DELETE FROM {DatabaseManager.GetDbTableName(DbTable.PURCHASES)} WHERE State != ?" });
			await DatabaseManager.ExecuteAsyncDatabaseQueryList();
			return true;
		}

		private async Task<bool> InsertNewLocalPurchase(InAppBillingPurchase bp)
		{
			bool result = true;
			// The stored transaction time is the device's current time, not a time read from the
			// store.
			string TransactionDateUTC = StringHelper.GetCurrentDateTimeAsString(); // Assuming the app is running in the device that actuall made the purchase
			LocalProduct p = GetProductInfo(bp.ProductId);
			int CourseId = p.CourseId;
			string Tag = p.Tag;
			string[] bindingParamArray = { p.ProductId, CourseId.ToString(),
											bp.State.ToString(), TransactionDateUTC, bp.AutoRenewing.ToString(),
											bp.PurchaseToken, bp.ConsumptionState.ToString() , Tag };
			string query = $"INSERT INTO { DatabaseManager.GetDbTableName(DbTable.PURCHASES) } " +
				$"( ProductId, CourseId, State, TransactionDateUtc, AutoRenewing, PurchaseToken, ConsumptionState, Tag ) " +
				$"VALUES (?,?,?,?,?,?,?,?);";
			DatabaseManager.AddSingleDatabaseQueryToList(
				new DatabaseQuery
				{
					Query = query,
					Args = bindingParamArray
				});
			// The in-memory LocalPurchase is added only after the queued insert runs successfully,
			// so the list and the database rows stay in step.
			if (await DatabaseManager.ExecuteAsyncDatabaseQueryList())
			{
				MenuManager.AddLocalPurchase(new LocalPurchase
				{
					ProductId = p.ProductId,
					CourseId = CourseId,
					State = bp.State.ToString(),
					TransactionDateUtc = TransactionDateUTC,
					AutoRenewing = bp.AutoRenewing,
					PurchaseToken = bp.PurchaseToken,
					ConsumptionState = bp.ConsumptionState.ToString(),
					Tag = p.Tag,
					IsUpdateCourse = true
				});
			}
			else
			{
				result = false; 
			}
			return result;
		}

		/// <summary>
		/// Disposes the instance last taken from CrossInAppBilling.Current by GetConnected, if one
		/// was ever obtained.
		/// </summary>
		public void Dispose()
		{
			if (_billing != null)
				_billing.Dispose();
		}

		private async Task<bool> GetConnected()
		{
			bool result = false;
			if (MainConfig.Debug.IsNoInternet)
				return result;
			// Refreshed on every call, so each store operation uses the plugin's current instance.
			_billing = CrossInAppBilling.Current;
			if (_billing != null)
			{
				try
				{
					result = await _billing.ConnectAsync();
				}
				catch (TaskCanceledException e)
				{
					_ = e;
					await _billing.DisconnectAsync();
					result = false;
				}
			}
			return result;
		}
	}
}
