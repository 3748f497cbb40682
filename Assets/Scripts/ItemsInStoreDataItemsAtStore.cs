using System.Xml.Serialization;

[System.SerializableAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class ItemsInStoreDataItemsAtStore
{
  
  private string storeNameField;
  
  private string descriptionField;
  
  private ItemsInStoreDataItemsAtStoreItem[] itemField;
  
  public ItemsInStoreDataItemsAtStore()
  {
  }
  
  public string StoreName 
  {
    get {
      return this.storeNameField;
    }
    set {
      this.storeNameField = value;
    }
  }
  
  public string Description 
  {
    get {
      return this.descriptionField;
    }
    set {
      this.descriptionField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute("Item")]
  public ItemsInStoreDataItemsAtStoreItem[] Item 
  {
    get {
      return this.itemField;
    }
    set {
      this.itemField = value;
    }
  }
}
