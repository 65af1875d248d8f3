/*
 * Data context for each page template, exposing the owning source and the bordered page content.
 * Its PropertyChanged event discards all subscriptions.
 */
using System.ComponentModel;
using System.Windows;

namespace FennoRa.ReportViewer
{
  public class PageContext : INotifyPropertyChanged
  {
    public object Source { get; internal set; }

    public object Content { get; internal set; }

    public event PropertyChangedEventHandler PropertyChanged
    {
      add { }
      remove { }
    }

    public PageContext()
    {
    }
  }
}
