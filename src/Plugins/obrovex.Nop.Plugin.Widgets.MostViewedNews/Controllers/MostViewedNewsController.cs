/*
 * Serves the widget's admin configuration page and its public rendering. Configure (GET) builds a
 * form from the settings of the active store scope and lists the available widget zones. Configure
 * (POST) saves or deletes each setting for that scope, clears the settings cache, then re-renders
 * through the GET action. PublicInfo loads the current store's settings and asks the statistics
 * service for the top TotalItems records. It then fetches those news items, filtered by language,
 * store and publication, and maps them into NewsItemModel objects. Comments are included only when
 * PrepareComments is on, and an empty result at any step yields empty content instead of a view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using obrovex.Nop.Plugin.Core;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Extensions;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Models;
using obrovex.Nop.Plugin.Widgets.MostViewedNews.Services;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Media;
using Nop.Core.Infrastructure;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.UI.Captcha;
using Nop.Web.Models.News;

namespace obrovex.Nop.Plugin.Widgets.MostViewedNews.Controllers
{
    public class MostViewedNewsController : BasePluginController
    {
        
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly IDateTimeHelper _dateTimeHelper;
        private readonly IExtendedNewsService _extendedNewsService;
        private readonly ILocalizationService _localizationService;
        private readonly IPictureService _pictureService;
        private readonly global::Nop.Services.Configuration.ISettingService _settingService;
        private readonly IStoreService _storeService;
        private readonly IWidgetZonesService _widgetZonesService;
        private readonly INewsStatisticsService _newsStatisticsService;
        private readonly CaptchaSettings _captchaSettings;
        private readonly CustomerSettings _customerSettings;
        private readonly MediaSettings _mediaSettings;
        /// <summary>
        /// Built once in the constructor and returned by PublicInfo whenever there is nothing to
        /// show, so the widget zone renders blank rather than an empty view.
        /// </summary>
        ContentResult _emptyContent;

        public MostViewedNewsController(ICurrencyService currencyService,
            IDateTimeHelper dateTimeHelper,
            IExtendedNewsService extendedNewsService,
            ILocalizationService localizationService,
            IPictureService pictureService,
            global::Nop.Services.Configuration.ISettingService settingService,
            IStoreService storeService,
            IWidgetZonesService widgetZonesService,
            INewsStatisticsService newsStatisticsService, CaptchaSettings captchaSettings, CustomerSettings customerSettings, MediaSettings mediaSettings)
        {
            // The store and work contexts are resolved from the engine container here instead of
            // arriving as constructor parameters, unlike every other dependency.
            _storeContext = EngineContext.Current.Resolve<IStoreContext>();
            _workContext = EngineContext.Current.Resolve<IWorkContext>();
            _extendedNewsService = extendedNewsService;
            _localizationService = localizationService;

            _dateTimeHelper = dateTimeHelper;
            _pictureService = pictureService;
            _settingService = settingService;
            _storeService = storeService;
            _widgetZonesService = widgetZonesService;
            _newsStatisticsService = newsStatisticsService;
            _captchaSettings = captchaSettings;
            _customerSettings = customerSettings;
            _mediaSettings = mediaSettings;

            _emptyContent = Content("");
        }
        

        
        [ChildActionOnly]
        [AdminAuthorize]
        public ActionResult Configure()
        {
            // A storeId of 0 means the shared configuration for all stores; any positive value is
            // a single store's scope, which changes how the override flags below are used.
            int storeId = GetActiveStoreScopeConfiguration(_storeService, _workContext);
            var pluginSettings = _settingService.LoadSetting<MostViewedNewsSettings>(storeId);

            var viewModel = new ConfigurationModel();
            
            viewModel.ActiveStoreScopeConfiguration = storeId;
            // Every zone is offered as an option; the default zone is preselected, while
            // viewModel.WidgetZone, set from the settings further down, carries the value actually
            // stored.
            IEnumerable<string> widgetZoneList = _widgetZonesService.GetWidgetZoneList();
            foreach (var widgetZone in widgetZoneList)
            {
                var item = new SelectListItem() {Text = widgetZone, Value = widgetZone};
                if (widgetZone.Equals(Constants.DEFAULT_WIDGET_ZONE, StringComparison.OrdinalIgnoreCase))
                {
                    item.Selected = true;
                }

                viewModel.WidgetZones.Add(item);
            }

            if (pluginSettings != null)
            {
                viewModel.WidgetZone = pluginSettings.WidgetZone;
                viewModel.TotalItems = pluginSettings.TotalItems;
                viewModel.PrepareComments = pluginSettings.PrepareComments;
            }

            // no need text boxes for default store context
            if (storeId > 0)
            {
                viewModel.TotalItems_OverrideForStore = _settingService.SettingExists(pluginSettings, x => x.TotalItems, storeId);
                viewModel.WidgetZone_OverrideForStore = _settingService.SettingExists(pluginSettings, x => x.WidgetZone, storeId);
                viewModel.PrepareComments_OverrideForStore = _settingService.SettingExists(pluginSettings, x => x.PrepareComments, storeId);
            }

            return View("Configure".GetPluginViewName(), viewModel);
        }
        
        [ChildActionOnly]
        [HttpPost]
        [AdminAuthorize]
        public ActionResult Configure(ConfigurationModel model)
        {
            var storeId = GetActiveStoreScopeConfiguration(_storeService, _workContext);
            var pluginSettings = _settingService.LoadSetting<MostViewedNewsSettings>(storeId);
            // Posted values are copied onto the settings loaded for the active scope; whether each
            // one is persisted or removed for that scope is decided separately below.
            pluginSettings.WidgetZone = model.WidgetZone;
            pluginSettings.TotalItems = model.TotalItems;
            pluginSettings.PrepareComments = model.PrepareComments;
            /* We do not clear cache after each setting update.
             * This behavior can increase performance because cached settings will not be cleared 
             * and loaded from database after each update */
            if (model.TotalItems_OverrideForStore || storeId == 0)
            {
                _settingService.SaveSetting(pluginSettings, x => x.TotalItems, storeId, false);
            }
            else if (storeId > 0)
            {
                _settingService.DeleteSetting<MostViewedNewsSettings, int>(pluginSettings, x => x.TotalItems, storeId);
            }
            if (model.WidgetZone_OverrideForStore || storeId == 0)
            {
                _settingService.SaveSetting(pluginSettings, x => x.WidgetZone, storeId, false);
            }
            else if (storeId > 0)
            {
                _settingService.DeleteSetting<MostViewedNewsSettings, string>(pluginSettings, x => x.WidgetZone, storeId);
            }
            if (model.PrepareComments_OverrideForStore || storeId == 0)
            {
                _settingService.SaveSetting(pluginSettings, x => x.PrepareComments, storeId, false);
            }
            else if (storeId > 0)
            {
                _settingService.DeleteSetting<MostViewedNewsSettings, bool>(pluginSettings, x => x.PrepareComments,
                    storeId);
            }

            // now clear settings cache
            _settingService.ClearCache();

            SuccessNotification(_localizationService.GetResource(CommonConstants.ADMIN_PLUGINS_SAVED));
            // Calls the GET action directly, so the form is rebuilt from the freshly saved
            // settings and shown with the success notification.
            return Configure();
        }
        // let us begin as widget is rendered
        // we need child action only, we should be able to call this controller by Html.Action("ControllerName")
        // from master page or razor syntax

        [ChildActionOnly]
        // Nop uses views called PublicInfo.cshtml for widgets
        public ActionResult PublicInfo(string widgetZone, object additionalData = null)
        {
            // Settings are read for the store serving the request, not the admin scope used by
            // Configure.
            var storeId = _storeContext.CurrentStore.Id;
            var pluginSettings = _settingService.LoadSetting<MostViewedNewsSettings>(storeId);
            if (pluginSettings == null)
            {
                return _emptyContent;
            }

            // TotalItems sets how many of the most viewed records are requested; with the
            // installed default of 3, at most three items are shown.
            var newsStatisticsRecords = _newsStatisticsService.GetTopMostViewedRecords(pluginSettings.TotalItems);
            if (!newsStatisticsRecords.Any())
                return _emptyContent;

            // The service keeps the order of the identifiers it is given, so the models end up in
            // the ranking order returned by the statistics service.
            var news = _extendedNewsService.GetNewsItemsByIds(_workContext.WorkingLanguage.Id,
                _storeContext.CurrentStore.Id, newsStatisticsRecords);

            // Records can exist for items that are unpublished, out of date range, in another
            // language or not mapped to this store; if all are filtered out, nothing is rendered.
            if (!news.Any())
                return _emptyContent;

            var models = new List<NewsItemModel>();
            foreach (var n in news)
            {
                NewsItemModel model = new NewsItemModel()
                {
                    Id = n.Id,
                    MetaTitle = n.MetaTitle,
                    MetaDescription = n.MetaDescription,
                    MetaKeywords = n.MetaKeywords,
                    SeName = n.GetSeName(n.LanguageId, true, false),
                    Title = n.Title,
                    Short = n.Short,
                    Full = n.Full,
                    AllowComments = n.AllowComments,
                    CreatedOn = _dateTimeHelper.ConvertToUserTime(n.CreatedOnUtc, DateTimeKind.Utc),
                    NumberOfComments = n.CommentCount
                };
                
                // Captcha visibility for the comment form follows the global captcha settings.
                model.AddNewComment.DisplayCaptcha = _captchaSettings.Enabled && _captchaSettings.ShowOnNewsCommentPage;
                if (pluginSettings.PrepareComments)
                {
                    // Comments are mapped oldest first, and only when PrepareComments is enabled;
                    // otherwise model.Comments stays empty while NumberOfComments still carries
                    // the count.
                    var comments = n.NewsComments.OrderBy(pr => pr.CreatedOnUtc);
                    foreach (var nc in comments)
                    {
                        var commentModel = new NewsCommentModel()
                        {
                            Id = nc.Id,
                            CustomerId = nc.CustomerId,
                            CustomerName = nc.Customer.FormatUserName(),
                            CommentTitle = nc.CommentTitle,
                            CommentText = nc.CommentText,
                            CreatedOn = _dateTimeHelper.ConvertToUserTime(nc.CreatedOnUtc, DateTimeKind.Utc),
                            AllowViewingProfiles =
                                _customerSettings.AllowViewingProfiles && nc.Customer != null && !nc.Customer.IsGuest()
                        };
                        if (_customerSettings.AllowCustomersToUploadAvatars)
                        {
                            commentModel.CustomerAvatarUrl = _pictureService.GetPictureUrl(
                            nc.Customer.GetAttribute<int>(SystemCustomerAttributeNames.AvatarPictureId),
                            _mediaSettings.AvatarPictureSize, _customerSettings.DefaultAvatarEnabled,
                            null, PictureType.Avatar);
                        }
                        
                        model.Comments.Add(commentModel);
                    }    
                }
                


                models.Add(model);
            }

           
            // Model order matches the order of the news list returned by GetNewsItemsByIds.
            return View("PublicInfo".GetPluginViewName(), models);
        }
    }
}
