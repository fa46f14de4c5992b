/*
 * Serves the widget's admin configuration page and its public rendering. Configure (GET) loads the
 * settings for the chosen store scope and builds the form. Configure (POST) saves each field
 * either as a store-specific or a shared value, clears the settings cache, then re-renders through
 * the GET action. PublicInfo loads the current store's settings and asks the statistics service
 * for the top TotalItems blog post ids. It then fetches the matching posts for the working
 * language and store and maps them, with their comments if enabled, to BlogPostModel for the
 * plugin view.
 */
using obrovex.Nop.Plugin.Core;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Extensions;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Models;
using obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Services;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Media;
using Nop.Core.Infrastructure;
using Nop.Services;
using Nop.Services.Blogs;
using Nop.Services.Common;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.UI.Captcha;
using Nop.Web.Models.Blogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Nop.Core.Domain.Configuration;
using Nop.Services.Configuration;
using Nop.Services.Customers;

namespace obrovex.Nop.Plugin.Widgets.MostViewedBlogPosts.Controllers
{
    public class MostViewedBlogPostsController : BasePluginController
    {
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly IDateTimeHelper _dateTimeHelper;
        private readonly ILocalizationService _localizationService;
        private readonly IPictureService _pictureService;
        private readonly ISettingService _settingService;
        private readonly IStoreService _storeService;
        private readonly IBlogPostStatisticsService _blogPostStatisticsService;
        private readonly IExtendedBlogService _extendedBlogService;
        private readonly IWidgetZonesService _widgetZonesService;
        private readonly CaptchaSettings _captchaSettings;
        private readonly CustomerSettings _customerSettings;
        private readonly MediaSettings _mediaSettings;
        /// <summary>
        /// A single empty response, reused by PublicInfo whenever there is nothing to show, so the
        /// widget zone renders no markup.
        /// </summary>
        private ContentResult _emptyContent;

        public MostViewedBlogPostsController(IDateTimeHelper dateTimeHelper,
            ILocalizationService localizationService,
            IPictureService pictureService,
            ISettingService settingService,
            IStoreService storeService,
            IBlogPostStatisticsService blogPostStatisticsService,
            IExtendedBlogService extendedBlogService,
            IWidgetZonesService widgetZonesService,
            CaptchaSettings captchaSettings,
            CustomerSettings customerSettings,
            MediaSettings mediaSettings)
        {
            // Store and work context are resolved from the engine instead of being constructor
            // parameters. Both are read by the actions below.
            this._storeContext = EngineContext.Current.Resolve<IStoreContext>();
            this._workContext = EngineContext.Current.Resolve<IWorkContext>();
            this._dateTimeHelper = dateTimeHelper;
            this._localizationService = localizationService;
            this._pictureService = pictureService;
            this._settingService = settingService;
            this._storeService = storeService;
            this._blogPostStatisticsService = blogPostStatisticsService;
            this._extendedBlogService = extendedBlogService;
            this._widgetZonesService = widgetZonesService;
            this._captchaSettings = captchaSettings;
            this._customerSettings = customerSettings;
            this._mediaSettings = mediaSettings;

            this._emptyContent = Content(string.Empty);
        }

        [ChildActionOnly]
        [AdminAuthorize]
        public ActionResult Configure()
        {
            // A scope id of 0 is treated as the shared scope, because the override checks below
            // run only for ids above 0.
            var currentStoreId = GetActiveStoreScopeConfiguration(_storeService, _workContext);
            var settings = _settingService.LoadSetting<MostViewedBlogPostsSettings>(currentStoreId);

            var model = new ConfigurationModel
            {
                ActiveStoreScopeConfiguration = currentStoreId
            };

            var widgetZonesList = _widgetZonesService.GetWidgetZoneList();
            // Every available zone becomes a dropdown item. Only the default zone, compared
            // case-insensitively, is flagged Selected; the saved zone is carried separately in
            // model.WidgetZone.
            foreach (string widgetZone in widgetZonesList)
            {
                var item = new SelectListItem {Text = widgetZone, Value = widgetZone};

                if (widgetZone.Equals(Constants.DEFAULT_WIDGET_ZONE, System.StringComparison.OrdinalIgnoreCase))
                {
                    item.Selected = true;
                }

                model.WidgetZones.Add(item);
            }

            // With no settings loaded, the form keeps the model's initial values.
            if (settings != null)
            {
                model.WidgetZone = settings.WidgetZone;
                model.TotalItems = settings.TotalItems;
                model.PrepareComments = settings.PrepareComments;
            }

            if (currentStoreId > 0)
            {
                // Each flag tells whether this store holds its own stored value for that field,
                // and becomes the form's override checkbox state.
                model.TotalItems_OverrideForStore = _settingService.SettingExists(settings, x => x.TotalItems, currentStoreId);
                model.WidgetZone_OverrideForStore = _settingService.SettingExists(settings, x => x.WidgetZone, currentStoreId);
                model.PrepareComments_OverrideForStore = _settingService.SettingExists(settings, x => x.PrepareComments, currentStoreId);
            }
            return View("Configure".GetPluginViewName(), model);
        }

        [ChildActionOnly]
        [HttpPost]
        [AdminAuthorize]
        public ActionResult Configure(ConfigurationModel model)
        {
            var currentStoreId = GetActiveStoreScopeConfiguration(_storeService, _workContext);
            var settings = _settingService.LoadSetting<MostViewedBlogPostsSettings>(currentStoreId);

            // save settings
            settings.WidgetZone = model.WidgetZone;
            settings.TotalItems = model.TotalItems;
            settings.PrepareComments = model.PrepareComments;

            // The same rule applies to each of the three fields. In the shared scope (id 0) the
            // value is always saved. For a store with the override ticked, it is saved for that
            // store. Otherwise the store-specific value is deleted so the shared one applies; for
            // example, store 2 with the override unticked has its own TotalItems removed.
            if (model.TotalItems_OverrideForStore || currentStoreId == 0)
            {
                // clearCache is false on each save, so the cache is cleared once after all three
                // fields are written.
                _settingService.SaveSetting(settings, x => x.TotalItems, currentStoreId, false);
            }
            else if (currentStoreId > 0)
            {
                _settingService.DeleteSetting(settings, x => x.TotalItems, currentStoreId);
            }

            if (model.WidgetZone_OverrideForStore || currentStoreId == 0)
            {
                _settingService.SaveSetting(settings, x => x.WidgetZone, currentStoreId, false);
            }
            else if (currentStoreId > 0)
            {
                _settingService.DeleteSetting(settings, x => x.WidgetZone, currentStoreId);
            }

            if (model.PrepareComments_OverrideForStore || currentStoreId == 0)
            {
                _settingService.SaveSetting(settings, x => x.PrepareComments, currentStoreId, false);
            }
            else if (currentStoreId > 0)
            {
                _settingService.DeleteSetting(settings, x => x.PrepareComments, currentStoreId);
            }
            // One cache clear after the batch lets later LoadSetting calls see the new values.
            _settingService.ClearCache();

            SuccessNotification(_localizationService.GetResource(CommonConstants.ADMIN_PLUGINS_SAVED));
            // Re-runs the GET action so the page shows the values as now stored, including the
            // override flags.
            return Configure();
        }

        [ChildActionOnly]
        public ActionResult PublicInfo(string widgetZone, object additionalData = null)
        {
            var currentStoreId = _storeContext.CurrentStore.Id;
            var settings = _settingService.LoadSetting<MostViewedBlogPostsSettings>(currentStoreId);

            if (settings == null)
                return this._emptyContent;

            // TotalItems is passed as the requested count; with the installed default of 3, up to
            // three ids are asked for.
            var topMostViewedBlogPostIds = _blogPostStatisticsService.GetTopMostViewedRecords(settings.TotalItems);

            // With no recorded views there are no ids, and the widget renders empty.
            if (!topMostViewedBlogPostIds.Any())
                return this._emptyContent;

            // The list can shrink here. Posts in another language, outside their start or end
            // dates, or limited to other stores are dropped, and the rest keep the order of the
            // ids.
            var blogPosts = _extendedBlogService.GetBlogPostsByIds(_workContext.WorkingLanguage.Id, _storeContext.CurrentStore.Id, topMostViewedBlogPostIds);

            if (!blogPosts.Any())
                return this._emptyContent;

            var models = new List<BlogPostModel>();

            foreach (var blogPost in blogPosts)
            {
                var model = new BlogPostModel
                {
                    Id = blogPost.Id,
                    MetaTitle = blogPost.MetaTitle,
                    MetaDescription = blogPost.MetaDescription,
                    MetaKeywords = blogPost.MetaKeywords,
                    SeName = blogPost.GetSeName(blogPost.LanguageId, true, false),
                    Title = blogPost.Title,
                    Body = blogPost.Body,
                    AllowComments = blogPost.AllowComments,
                    CreatedOn = _dateTimeHelper.ConvertToUserTime(blogPost.CreatedOnUtc, DateTimeKind.Utc),
                    Tags = blogPost.ParseTags().ToList(),
                    NumberOfComments = blogPost.CommentCount
                };
                // The captcha flag for the comment form is set per post. It is on only when
                // captcha is enabled and also required on blog comment pages.
                model.AddNewComment.DisplayCaptcha = this._captchaSettings.Enabled && this._captchaSettings.ShowOnBlogCommentPage;

                // Comments are mapped only when PrepareComments is on. Otherwise each model's
                // Comments list stays as constructed.
                if (settings.PrepareComments)
                {
                    // Oldest comment first.
                    var blogComments = blogPost.BlogComments.OrderBy(pr => pr.CreatedOnUtc);
                    foreach (var bc in blogComments)
                    {
                        // Comment times are converted from UTC to user time like the post's
                        // CreatedOn. Profile viewing is allowed only when the store allows it and
                        // the customer exists and is not a guest.
                        var commentModel = new BlogCommentModel
                        {
                            Id = bc.Id,
                            CustomerId = bc.CustomerId,
                            CustomerName = bc.Customer.FormatUserName(),
                            CommentText = bc.CommentText,
                            CreatedOn = _dateTimeHelper.ConvertToUserTime(bc.CreatedOnUtc, DateTimeKind.Utc),
                            AllowViewingProfiles = _customerSettings.AllowViewingProfiles && bc.Customer != null && !bc.Customer.IsGuest()
                        };

                        // An avatar URL is built only when avatar uploads are allowed. The
                        // customer's AvatarPictureId attribute picks the picture, sized by
                        // AvatarPictureSize, with DefaultAvatarEnabled passed as the show-default
                        // flag.
                        if (this._customerSettings.AllowCustomersToUploadAvatars)
                        {
                            commentModel.CustomerAvatarUrl = this._pictureService.GetPictureUrl(
                                bc.Customer.GetAttribute<int>(SystemCustomerAttributeNames.AvatarPictureId),
                                this._mediaSettings.AvatarPictureSize,
                                this._customerSettings.DefaultAvatarEnabled);
                        }
                        model.Comments.Add(commentModel);
                    }
                }
                models.Add(model);
            }

            // Renders the plugin's PublicInfo view with one model per post, in the order returned
            // by the blog service.
            return View("PublicInfo".GetPluginViewName(), models);
        }
    }
}
