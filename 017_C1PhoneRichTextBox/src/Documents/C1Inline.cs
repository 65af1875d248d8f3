using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
  public abstract class C1Inline : C1TextElement
  {
    protected C1Inline(): base()
    {
    }
  }

  [ContentProperty("Inlines")]
  public class C1Span : C1Inline
  {
    /// <summary>
    /// A new proxy over Children is returned on each access, so changes to it go to this span's
    /// children.
    /// </summary>
    public ProxyCollection<C1Inline> Inlines
    {
      get
      {
        return new ProxyCollection<C1Inline>(Children);
      }
    }

    /// <summary>
    /// A span may only contain inline elements.
    /// </summary>
    public override bool IsValidChild(Type type)
    {
      return typeof(C1Inline).IsAssignableFrom(type);
    }

    public void Add(C1Inline inline)
    {
      Children.Add(inline);
    }
  }

  public class C1Hyperlink : C1Span
  {
    public Uri NavigateUri
    {
      get;
      set;
    }

    public string TargetName
    {
      get;
      set;
    }

    public override C1TextElement ShallowClone()
    {
      var ret = base.ShallowClone() as C1Hyperlink;
      ret.NavigateUri = NavigateUri;
      ret.TargetName = TargetName;
      return ret;
    }
  }

  [ContentProperty("Child")]
  public class C1InlineUIContainer : C1Inline
  {
    /// <summary>
    /// Embedded UI content cannot be edited as text.
    /// </summary>
    public C1InlineUIContainer()
      : base()
    {
      InternalSetValue<bool>(IsEditableProperty, false);
    }

    [Obsolete("Use Content instead.")]
    public FrameworkElement Child
    {
      get
      {
        return Content as FrameworkElement;
      }
      set
      {
        Content = value;
      }
    }

    public object Content
    {
      get;
      set;
    }

    public DataTemplate ContentTemplate
    {
      get;
      set;
    }

    public override C1TextPointer ContentStart
    {
      get
      {
        return new C1TextPointer(this, 0);
      }
    }

    public override C1TextPointer ContentEnd
    {
      get
      {
        // The container counts as one symbol when it holds content or a template, and as zero
        // symbols when empty.
        return new C1TextPointer(this, (Content == null && ContentTemplate == null) ? 0 : 1);
      }
    }

    /// <summary>
    /// Shares Content with the clone rather than copying it.
    /// </summary>
    public override C1TextElement Clone()
    {
      var ret = base.ShallowClone() as C1InlineUIContainer;
      ret.Content = Content;
      ret.ContentTemplate = ContentTemplate;
      return ret;
    }

    public override void JoinSibling()
    {
      throw new InvalidOperationException("Invalid join: InlineUIContainer cannot be joined");
    }

    /// <summary>
    /// Never splits at the edges of the element.
    /// </summary>
    public override C1TextPointer Split(int offset, bool splitEdges)
    {
      return base.Split(offset, false);
    }

    internal override object GetContent(int index)
    {
      // When there is a template, the content is wrapped in a presenter. SetContent unwraps that
      // presenter again.
      if (ContentTemplate != null)
        return new ContentPresenter() { Content = Content, ContentTemplate = ContentTemplate };
      return Content;
    }

    internal override object GetContent(int start, int count)
    {
      return GetContent(start);
    }

    internal override void SetContent(int index, object content)
    {
      // Only index 0 exists, so any other index is ignored.
      if (index == 0)
      {
        var prop = content as System.Windows.Controls.ContentPresenter;
        if (prop != null)
        {
          Content = prop.Content;
          ContentTemplate = prop.ContentTemplate;
        }
        else
          Content = content;
      }
    }
  }
}
