// Stand-in for nopCommerce 3.x (the host program): the public models the plugins fill.
using System;
using System.Collections.Generic;
using Nop.Web.Framework.Mvc;

namespace Nop.Web.Models.News
{
    public class NewsItemModel : BaseNopEntityModel
    {
        public NewsItemModel()
        {
            Comments = new List<NewsCommentModel>();
            AddNewComment = new AddNewsCommentModel();
        }

        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public string SeName { get; set; }
        public string Title { get; set; }
        public string Short { get; set; }
        public string Full { get; set; }
        public bool AllowComments { get; set; }
        public int NumberOfComments { get; set; }
        public DateTime CreatedOn { get; set; }
        public IList<NewsCommentModel> Comments { get; set; }
        public AddNewsCommentModel AddNewComment { get; set; }
    }

    public class NewsCommentModel : BaseNopEntityModel
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerAvatarUrl { get; set; }
        public string CommentTitle { get; set; }
        public string CommentText { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool AllowViewingProfiles { get; set; }
    }

    /// <summary>
    /// This stub carries only the captcha flag; nopCommerce's model also holds the comment title
    /// and text that the form posts.
    /// </summary>
    public class AddNewsCommentModel : BaseNopModel
    {
        public bool DisplayCaptcha { get; set; }
    }
}

namespace Nop.Web.Models.Blogs
{
    public class BlogPostModel : BaseNopEntityModel
    {
        public BlogPostModel()
        {
            Tags = new List<string>();
            Comments = new List<BlogCommentModel>();
            AddNewComment = new AddBlogCommentModel();
        }

        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public string SeName { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public bool AllowComments { get; set; }
        public int NumberOfComments { get; set; }
        public DateTime CreatedOn { get; set; }
        public IList<string> Tags { get; set; }
        public IList<BlogCommentModel> Comments { get; set; }
        public AddBlogCommentModel AddNewComment { get; set; }
    }

    public class BlogCommentModel : BaseNopEntityModel
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerAvatarUrl { get; set; }
        public string CommentText { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool AllowViewingProfiles { get; set; }
    }

    /// <summary>
    /// nopCommerce's model also holds the comment text; this stub does not.
    /// </summary>
    public class AddBlogCommentModel : BaseNopModel
    {
        public bool DisplayCaptcha { get; set; }
    }
}
