// Stand-in for nopCommerce 3.x (the host program): the core types and domain entities the
// plugins read, with only the members they use. Written from the plugins' calls.
using System;
using System.Collections.Generic;
using Nop.Core.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;

namespace Nop.Core
{
    /// <summary>
    /// Entity and context types for the plugins: every entity gets an integer Id from BaseEntity,
    /// the work and store contexts expose the current customer, language and store, and customers
    /// carry their roles as plain name strings that the role checks below match against.
    /// </summary>
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public interface IWorkContext
    {
        Customer CurrentCustomer { get; }
        Language WorkingLanguage { get; }
    }

    public interface IStoreContext
    {
        Store CurrentStore { get; }
    }
}

namespace Nop.Core.Configuration
{
    public interface ISettings { }
}

namespace Nop.Core.Domain.Configuration
{
    public class Setting : BaseEntity
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public int StoreId { get; set; }
    }
}

namespace Nop.Core.Domain.Localization
{
    public class Language : BaseEntity
    {
        public string Name { get; set; }
    }
}

namespace Nop.Core.Domain.Stores
{
    public class Store : BaseEntity
    {
        public string Name { get; set; }
    }

    public class StoreMapping : BaseEntity
    {
        public int EntityId { get; set; }
        public string EntityName { get; set; }
        public int StoreId { get; set; }
    }
}

namespace Nop.Core.Domain.Catalog
{
    public class CatalogSettings : ISettings
    {
        public bool IgnoreStoreLimitations { get; set; }
    }
}

namespace Nop.Core.Domain.Media
{
    public class MediaSettings : ISettings
    {
        public int AvatarPictureSize { get; set; }
    }

    public enum PictureType
    {
        Entity = 1,
        Avatar = 10
    }
}

namespace Nop.Core.Domain.Customers
{
    public class Customer : BaseEntity
    {
        public Customer()
        {
            CustomerRoles = new List<string>();
        }

        public string Username { get; set; }
        public string Email { get; set; }

        /// <summary>System names of the customer's roles ("Administrators", "Registered", "Guests")</summary>
        public IList<string> CustomerRoles { get; set; }
    }

    public class CustomerSettings : ISettings
    {
        public bool AllowViewingProfiles { get; set; }
        public bool AllowCustomersToUploadAvatars { get; set; }
        public bool DefaultAvatarEnabled { get; set; }
    }

    public static class SystemCustomerAttributeNames
    {
        public const string AdminAreaStoreScopeConfiguration = "AdminAreaStoreScopeConfiguration";
        public const string AvatarPictureId = "AvatarPictureId";
    }

    public static class CustomerExtensions
    {
        /// <summary>
        /// A customer counts as a guest (or, below, an administrator) when that exact role name is
        /// in the list; nopCommerce instead matches role entities by system name and by default
        /// skips inactive roles.
        /// </summary>
        public static bool IsGuest(this Customer customer)
        {
            return customer.CustomerRoles.Contains("Guests");
        }

        public static bool IsAdmin(this Customer customer)
        {
            return customer.CustomerRoles.Contains("Administrators");
        }
    }
}

namespace Nop.Core.Domain.News
{
    public class NewsItem : BaseEntity
    {
        public NewsItem()
        {
            NewsComments = new List<NewsComment>();
        }

        public int LanguageId { get; set; }
        public string Title { get; set; }
        public string Short { get; set; }
        public string Full { get; set; }
        public bool Published { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        public bool AllowComments { get; set; }
        public int CommentCount { get; set; }
        public bool LimitedToStores { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public ICollection<NewsComment> NewsComments { get; set; }
    }

    public class NewsComment : BaseEntity
    {
        public string CommentTitle { get; set; }
        public string CommentText { get; set; }
        public int CustomerId { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public Customer Customer { get; set; }
    }
}

namespace Nop.Core.Domain.Blogs
{
    public class BlogPost : BaseEntity
    {
        public BlogPost()
        {
            BlogComments = new List<BlogComment>();
        }

        public int LanguageId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string Tags { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        public bool AllowComments { get; set; }
        public int CommentCount { get; set; }
        public bool LimitedToStores { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public ICollection<BlogComment> BlogComments { get; set; }
    }

    public class BlogComment : BaseEntity
    {
        public string CommentText { get; set; }
        public int CustomerId { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public Customer Customer { get; set; }
    }
}
