/*
 * Static designer helpers used at design time in Visual Studio. Several of them first walk from a
 * control designer through its site and the designer host to the page's root designer, then add or
 * read client scripts in the page document. Another pair loads the envdte automation assembly by
 * reflection, switches the active document to its HTML source tab and selects text in it. The
 * UpdateDesigner overloads raise component-changed notifications so the designer records property
 * edits.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Web.UI;
using System.Web.UI.Design;
using System.Reflection;
using System.Collections;

namespace C1.Web.iPhone.Design
{
    /// <summary>
    /// Helper method.
    /// </summary>
    public class VSDesignerHelperMethods
    {
        /// <summary>
        /// For internal use.
        /// Adds a ScriptBlock to the document of the root designer.
        /// </summary>
        /// <param name="designer"><see cref="C1ControlDesigner"/>ControlDesigner</param>
        /// <param name="block">Script which to be added on the page of VS designer.</param>
        public static void AddScriptBlockToDocument(ControlDesigner designer, string block)
        {
            // A null root designer makes the method return without adding anything.
            WebFormsRootDesigner wfrDesigner = GetWebFormsRootDesigner(designer);
            if (wfrDesigner != null)
            {
                ClientScriptItemCollection js = wfrDesigner.GetClientScriptsInDocument();

                ArrayList ids = new ArrayList();
                // i becomes the smallest positive number not already used as a script-id suffix.
                // With existing suffixes "1" and "2", the loop steps i from 1 to 3 and ends. With
                // only "2", it breaks at once, leaving i as 1. With "1" and "3", it stops at 2.
                int i = 1;
                if (js != null)
                {
                    foreach (ClientScriptItem script1 in js)
                    {
                        // Only script ids that contain the prefix count. The prefix is removed, so
                        // the rest of the id is kept as the suffix compared below.
                        if (!String.IsNullOrEmpty(script1.Id) && script1.Id.IndexOf("VelteNorClientScript") > -1)
                        {
                            ids.Add(script1.Id.Replace("VelteNorClientScript", ""));
                        }
                    }
                }

                if (ids.Count > 0)
                {
                    for (int ivar = 0; ivar < ids.Count; ivar++)
                    {
                        if (!ids.Contains(i.ToString()))
                            break;

                        i += 1;
                    }
                }
                
                // The block is added with a new id made from the prefix plus the free number found
                // above, so it does not clash with an existing block that has the same prefix.
                wfrDesigner.AddClientScriptToDocument(new ClientScriptItem("\n" + block, String.Empty, String.Empty, "text/javascript", "VelteNorClientScript" + i.ToString()));
            }
        }

        /// <summary>
        /// For internal use.
        /// Gets the Client scripts share on the rich client page
        /// </summary>
        /// <param name="designer"><see cref="C1ControlDesigner"/>ControlDesigner</param>
        /// <returns>ClientScriptItemCollection</returns>
        public static ClientScriptItemCollection GetClientScriptsInDocument(ControlDesigner designer)
        {
            // Returns null rather than an empty collection when the root designer cannot be
            // reached.
            WebFormsRootDesigner wfrDesigner = GetWebFormsRootDesigner(designer);
            if (wfrDesigner == null)
                return null;

            return wfrDesigner.GetClientScriptsInDocument();
        }

        /// <summary>
        /// For internal use.
        /// Returns the webform designer instance.
        /// </summary>
        /// <param name="designer"><see cref="C1ControlDesigner"/>ControlDesigner</param>
        /// <returns>WebFormsRootDesigner</returns>
         public static WebFormsRootDesigner GetWebFormsRootDesigner(ControlDesigner designer)
        {
            // Each link in the chain is checked for null. A missing designer, component, site,
            // host or root component, or a root designer that is not a WebFormsRootDesigner, all
            // give null.
            if (designer != null)
                if (designer.Component != null)
                    if (designer.Component.Site != null)
                    {
                        IDesignerHost idh = designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                        if (idh != null)
                            if (idh.RootComponent != null)
                                return idh.GetDesigner(idh.RootComponent) as WebFormsRootDesigner;
                    }
            return null;
        }


        /// <summary>
        /// For internal use.
        /// Switches the active  EnvDTE.TextView to HTML source view
        /// </summary>
        /// <param name="provider">IServiceProvider</param>
        /// <param name="function">Function to be positioned to</param>
        /// <param name="comment">comment to be positioned to</param>
        /// <returns>The operation is executed Successfully or not.</returns>
        public static bool SwitchToHtmlViewAndSelectFunction(IServiceProvider provider, string function,string comment)
        {

            const BindingFlags getPropertyFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;
            const BindingFlags invokeMethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;

            Assembly envdteAssembly;
            object oEnvDTEService;
            object oActiveDocument;
            object oActiveWindow;
            object oActiveWindowObject;

            Enum enumHTMLTabs;

            object oHTMLTabsSource;
            // All EnvDTE objects are obtained by reflection in one helper; if any step throws, the
            // switch is abandoned and false is returned.
            if (!GetEnvDteActiveDocumentMembers(provider, out envdteAssembly, out oEnvDTEService, out oActiveDocument,
                                                out oActiveWindow, out oActiveWindowObject, out enumHTMLTabs,
                                                out oHTMLTabsSource))
                return false;

            Type t = envdteAssembly.GetType("EnvDTE.HTMLWindow");
            if (t != null)
            {
                // Puts the active HTML window on its source tab, so that the text selection below
                // works on the markup.
                t.GetProperty("CurrentTab").SetValue(oActiveWindowObject, oHTMLTabsSource, null);
            }

            t = envdteAssembly.GetType("EnvDTE.Document");
            object selection = t.GetProperty("Selection").GetValue(oActiveDocument, null);
            if (selection != null)
            {
                t = envdteAssembly.GetType("EnvDTE.TextSelection");
                if (t != null)
                {
                    // Moves the caret to the start of the document, searches forward for the
                    // function text, collapses that selection, and then searches for the comment
                    // text.
                    t.InvokeMember("MoveToLineAndOffset", BindingFlags.InvokeMethod, null, selection, new object[] {1, 1, false});
                    t.InvokeMember("FindText", BindingFlags.InvokeMethod, null, selection, new object[] {function, 0});
                    t.InvokeMember("Collapse", BindingFlags.InvokeMethod, null, selection, new object[] {});
                    t.InvokeMember("FindText", BindingFlags.InvokeMethod, null, selection, new object[] { comment, 0 });
                    // Gets the window that hosts the HTML view and activates it, so the selection
                    // is shown to the user.
                    object windowsObj = envdteAssembly.GetType("EnvDTE.HTMLWindow").InvokeMember("Parent", getPropertyFlags, null,
                                                                                  oActiveWindowObject, new object[] { });

                    t = envdteAssembly.GetType("EnvDTE.Window");
                    if (windowsObj != null)
                        t.InvokeMember("Activate", invokeMethodFlags, null, windowsObj, new object[]{});

                }
            }

            // Returns true once the reflection chain has succeeded, whether or not either text
            // search found a match.
            return true;
        }

        /// <summary>
        /// For internal use.
        /// Update ControlDesigner.
        /// </summary>
        /// <param name="control">TargetControl</param>
        /// <param name="propName">property name</param>
        public static void UpdateDesigner(object control, string propName)
        {
            UpdateDesigner(control, new string[] { propName });
        }


        /// <summary>
        /// For internal use.
        /// Update ControlDesigner.
        /// </summary>
        /// <param name="control">TargetControl</param>
        /// <param name="props">properties names</param>
        public static void UpdateDesigner(object control, string[] props)
        {
            if (props == null)
                return;
            // A control that is not a sited component cannot be reached through the designer host,
            // so no notification is raised.
            ISite site = (control as IComponent != null) ? (control as IComponent).Site : null;
            if (site == null)
                return;
            
            object componentChangeService = null;
            IDesignerHost designerHost = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            ControlDesigner controlDesigner = null;
            if (designerHost != null)
            {
                componentChangeService = designerHost.GetService(typeof(IComponentChangeService));
                controlDesigner = designerHost.GetDesigner(control as IComponent) as ControlDesigner;
            }
            // Without a ControlDesigner for the control, no change is reported.
            if (controlDesigner == null)
                return;

            if (componentChangeService != null && componentChangeService is IComponentChangeService)
            {
                for (int i = 0; i < props.Length; i++)
                {
                    string propName = props[i];
                    // A null name, or a name with no matching property, gives a null descriptor.
                    // OnComponentChanged is then raised without a specific member. One
                    // notification is raised for each entry in props.
                    MemberDescriptor memberDescriptor =
                        (propName == null) ? null : TypeDescriptor.GetProperties(control)[propName];
                    ((IComponentChangeService)componentChangeService).OnComponentChanged
                        (control as IComponent, memberDescriptor, null, null);
                }
            }
        }
        private static bool GetEnvDteActiveDocumentMembers(IServiceProvider provider, out Assembly envdteAssembly, out object oEnvDTEService, out object oActiveDocument, out object oActiveWindow, out object oActiveWindowObject,
													  out Enum enumHTMLTabs, out object oHTMLTabsSource)
        {
            try
            {
                const BindingFlags getPropertyFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;

                // Loading envdte by name throws if the assembly cannot be found, and this is one
                // of the failures the catch turns into a false result.
                envdteAssembly = Assembly.Load("envdte");

                // Each later step uses the object from the step before: the DTE service gives the
                // active document, that gives its window, and the window gives its underlying
                // window object.
                oEnvDTEService = provider.GetService(envdteAssembly.GetType("EnvDTE.DTE"));

                Type t = envdteAssembly.GetType("EnvDTE.DTE");
                oActiveDocument = t.InvokeMember("ActiveDocument", getPropertyFlags, null, oEnvDTEService, new object[] { });

                t = envdteAssembly.GetType("EnvDTE.Document");
                oActiveWindow = t.InvokeMember("ActiveWindow", getPropertyFlags, null, oActiveDocument, new object[] { });

                t = envdteAssembly.GetType("EnvDTE.Window");
                oActiveWindowObject = t.InvokeMember("Object", getPropertyFlags, null, oActiveWindow, new object[] { });

                t = envdteAssembly.GetType("EnvDTE.vsHTMLTabs");

                enumHTMLTabs = envdteAssembly.CreateInstance("EnvDTE.vsHTMLTabs", false) as Enum;
                // The source-tab value is parsed from the enum's name, so no numeric value is
                // needed.
                oHTMLTabsSource = Enum.Parse(t, "vsHTMLTabsSource", false);
            }
            catch (Exception)
            {
                // Every out parameter must be assigned before returning. All of them are set to
                // null, and false tells the caller to stop.
                provider = null;
                envdteAssembly = null;
                oEnvDTEService = null;
                oActiveDocument = null;
                oActiveWindow = null;
                oActiveWindowObject = null;
                enumHTMLTabs = null;
                oHTMLTabsSource = null;

                return false;
            }

            return true;
        }
    }
}
