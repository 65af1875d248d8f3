using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows;

namespace FennoRa.Extended
{
}
