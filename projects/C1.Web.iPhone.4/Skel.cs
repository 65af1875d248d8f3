namespace C1.Web.iPhone.Design { public class C1BaseItemEditorForm : System.Windows.Forms.Form {
 public C1BaseItemEditorForm(){} public C1BaseItemEditorForm(object o){}
 protected virtual bool AllowControlPreview {get{return false;}}
 protected virtual void Copy(object a, C1ItemInfo b){}
 protected virtual void CopyDrag(System.Windows.Forms.TreeNode a, System.Windows.Forms.TreeNode b){}
 protected virtual void MoveDrag(System.Windows.Forms.TreeNode a, System.Windows.Forms.TreeNode b){}
 protected virtual C1NodeInfo CreateNodeInfo(C1ItemInfo a, System.Windows.Forms.TreeNodeCollection b){return null;}
 protected virtual void Delete(object a, object b){}
 protected virtual System.Collections.Generic.List<C1ItemInfo> FillAvailableControlItems(){return null;}
 protected virtual void Insert(object a, object b, int c){}
 protected virtual void LoadControl(System.Windows.Forms.TreeView t){}
 protected virtual void LoadFromXML(string f){}
 protected virtual void SaveToXML(string f){}
 protected virtual void OnPropertyGridPropertyValueChanged(System.Windows.Forms.GridItem a, System.Windows.Forms.TreeNode b){}
 protected virtual void OnTreeViewAfterLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs a, System.Windows.Forms.TreeNode b){}
 protected virtual void Paste(System.Windows.Forms.TreeNode a){}
 protected virtual void ShowPreviewHtml(System.Windows.Forms.WebBrowser a){}
 protected virtual void SyncUI(C1ItemInfo a, C1ItemInfo b, C1ItemInfo c){}
} public class C1NavigationListBindingsEditorForm : System.Windows.Forms.Form {} }
