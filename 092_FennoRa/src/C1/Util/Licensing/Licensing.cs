/*
 * Records a product code and GUID pair on classes or assemblies through an attribute, and provides
 * an attached Evaluation property that raises a one-time alert. When Evaluation changes on an
 * element outside design mode, the change callback subscribes element_Loaded to that element's
 * Loaded event. The first Loaded handler to run sets a static flag and shows a message box, and
 * later loads show nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Defines the product code and product GUID associated with a specific product class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
    internal class C1ProductInfoAttribute : Attribute
    {
        string _productCode;
        string _productGUID;
        /// <summary>
        /// AllowMultiple permits several pairs on one target; both values are stored unchanged,
        /// null included.
        /// </summary>
        public C1ProductInfoAttribute(string productCode, string productGUID)
        {
            _productCode = productCode;
            _productGUID = productGUID;
        }
        public string ProductCode
        {
            get { return _productCode; }
        }
        public string ProductGUID
        {
            get { return _productGUID; }
        }
    }

    public class LicenseMode
    {
        public static readonly DependencyProperty EvaluationProperty = DependencyProperty.RegisterAttached(
            "Evaluation", typeof(bool), typeof(LicenseMode),
             new PropertyMetadata((s, e) =>
             {
                 // The cast assumes the property is set on a FrameworkElement; any other
                 // DependencyObject throws InvalidCastException here.
                 var c = (FrameworkElement)s;
                 if (DesignerProperties.GetIsInDesignMode(s))
                 {
                     return;
                 }
                 c.Loaded += element_Loaded;
             }));
        /// <summary>
        /// Static, so it is shared by every element that sets Evaluation and allows at most one
        /// alert per application run.
        /// </summary>
        private static bool _alreadyNagged = false;

        public static bool GetEvaluation(DependencyObject obj)
        {
            return (bool)obj.GetValue(EvaluationProperty);
        }
        public static void SetEvaluation(DependencyObject obj, bool value)
        {
            obj.SetValue(EvaluationProperty, value);
        }

        static void element_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_alreadyNagged)
            {
                _alreadyNagged = true;
                //is ensure that this alert box does not show up more than one time.
                MessageBox.Show("Thank you for evaluating Vendor Studio for Silverlight.\r\nWhen you are ready to purchase the product, please visit our store at:\r\n\r\n    http://www.vendor.example/store",
                    "Vendor", MessageBoxButton.OK);
            }
        }
    }
}
