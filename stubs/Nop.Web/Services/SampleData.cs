// Stand-in for nopCommerce 3.x (the host program): a small sample of the host's data, seeded in
// memory at start. It is the example's input: stores, languages, customers, news and blog posts.
using System;
using Nop.Core.Data;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.News;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;

namespace Nop.Services
{
    public class SampleDataStartupTask : IStartupTask
    {
        public void Execute()
        {
            var engine = EngineContext.Current;
            engine.Resolve<IRepository<Store>>().Insert(new Store { Name = "Your store name" });
            engine.Resolve<IRepository<Store>>().Insert(new Store { Name = "Second store" });
            engine.Resolve<IRepository<Language>>().Insert(new Language { Name = "English" });
            engine.Resolve<IRepository<Language>>().Insert(new Language { Name = "Deutsch" });

            var admin = new Customer { Username = "admin", Email = "admin@yourstore.com", CustomerRoles = { "Administrators", "Registered" } };
            var jane = new Customer { Username = "jane", Email = "jane@yourstore.com", CustomerRoles = { "Registered" } };
            engine.Resolve<IRepository<Customer>>().Insert(admin);
            engine.Resolve<IRepository<Customer>>().Insert(jane);

            var localizationService = engine.Resolve<ILocalizationService>();
            localizationService.AddOrUpdateResource("Admin.Common.Save", "Save");
            localizationService.AddOrUpdateResource("Admin.Plugins.Saved", "The plugin has been saved successfully.");
            localizationService.AddOrUpdateResource("Customer.Guest", "Guest");

            var settingService = engine.Resolve<ISettingService>();
            settingService.SaveSetting(new MediaSettings { AvatarPictureSize = 120 });
            settingService.SaveSetting(new CustomerSettings { AllowViewingProfiles = true, AllowCustomersToUploadAvatars = true, DefaultAvatarEnabled = true });

            var now = DateTime.UtcNow;
            var news = engine.Resolve<IRepository<NewsItem>>();
            news.Insert(new NewsItem
            {
                LanguageId = 1, Title = "Welcome to our store", Short = "Our new store is open.", Full = "<p>Our new store is open. Have a look around.</p>",
                Published = true, AllowComments = true, CommentCount = 2, CreatedOnUtc = now.AddDays(-3),
                NewsComments =
                {
                    new NewsComment { Id = 1, CommentTitle = "Great", CommentText = "Looks great!", Customer = jane, CustomerId = jane.Id, CreatedOnUtc = now.AddDays(-2) },
                    new NewsComment { Id = 2, CommentTitle = "Thanks", CommentText = "Thank you, Jane.", Customer = admin, CustomerId = admin.Id, CreatedOnUtc = now.AddDays(-1) }
                }
            });
            news.Insert(new NewsItem { LanguageId = 1, Title = "New online store is open", Short = "The store opens its doors online.", Full = "<p>Shop online now.</p>", Published = true, AllowComments = true, CreatedOnUtc = now.AddDays(-2) });
            news.Insert(new NewsItem { LanguageId = 1, Title = "Summer sale", Short = "Everything at half price.", Full = "<p>All summer long.</p>", Published = true, AllowComments = true, CreatedOnUtc = now.AddDays(-1) });
            news.Insert(new NewsItem { LanguageId = 1, Title = "Winter sale (not yet published)", Short = "Coming later.", Full = "<p>Coming later.</p>", Published = false, CreatedOnUtc = now });
            news.Insert(new NewsItem { LanguageId = 2, Title = "Willkommen", Short = "Unser Geschäft ist offen.", Full = "<p>Willkommen.</p>", Published = true, CreatedOnUtc = now });

            var blog = engine.Resolve<IRepository<BlogPost>>();
            blog.Insert(new BlogPost
            {
                LanguageId = 1, Title = "How a blog helps your store", Body = "<p>Write about what you sell.</p>", Tags = "e-commerce, blog",
                AllowComments = true, CommentCount = 1, CreatedOnUtc = now.AddDays(-3),
                BlogComments = { new BlogComment { Id = 1, CommentText = "Very helpful.", Customer = jane, CustomerId = jane.Id, CreatedOnUtc = now.AddDays(-2) } }
            });
            blog.Insert(new BlogPost { LanguageId = 1, Title = "Our first month", Body = "<p>A month of orders.</p>", Tags = "news", AllowComments = true, CreatedOnUtc = now.AddDays(-2) });
            blog.Insert(new BlogPost { LanguageId = 1, Title = "Packing tips", Body = "<p>How we pack your orders.</p>", Tags = "shipping", AllowComments = true, CreatedOnUtc = now.AddDays(-1) });
            blog.Insert(new BlogPost { LanguageId = 1, Title = "Next year's plans (from next month)", Body = "<p>Not yet.</p>", StartDateUtc = now.AddMonths(1), CreatedOnUtc = now });
            blog.Insert(new BlogPost { LanguageId = 1, Title = "Second store only", Body = "<p>For the second store.</p>", LimitedToStores = true, CreatedOnUtc = now });
            engine.Resolve<IRepository<StoreMapping>>().Insert(new StoreMapping { EntityName = "BlogPost", EntityId = 5, StoreId = 2 });
        }

        public int Order
        {
            get { return -1; }
        }
    }
}
