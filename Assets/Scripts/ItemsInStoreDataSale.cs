using System;
using System.Xml.Serialization;

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemsInStoreDataSale
{
  
  private int priceChangeIdField;
  
  private float modifierField;
  
  private string iconField;
  
  private Nullable<int> rankIdField;
  
  private ItemsInStoreDataSaleItem[] itemField;
  
  private ItemsInStoreDataSaleCategory[] categoryField;
  
  public ItemsInStoreDataSale()
  {
  }
  
  public int PriceChangeId 
  {
    get {
      return this.priceChangeIdField;
    }
    set {
      this.priceChangeIdField = value;
    }
  }
  
  public float Modifier 
  {
    get {
      return this.modifierField;
    }
    set {
      this.modifierField = value;
    }
  }
  
  public string Icon 
  {
    get {
      return this.iconField;
    }
    set {
      this.iconField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
  public Nullable<int> RankId 
  {
    get {
      return this.rankIdField;
    }
    set {
      this.rankIdField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute("Item")]
  public ItemsInStoreDataSaleItem[] Item 
  {
    get {
      return this.itemField;
    }
    set {
      this.itemField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute("Category")]
  public ItemsInStoreDataSaleCategory[] Category 
  {
    get {
      return this.categoryField;
    }
    set {
      this.categoryField = value;
    }
  }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemsInStoreDataSaleItem
{
  
  private int itemIdField;
  
  public ItemsInStoreDataSaleItem()
  {
  }
  
  public int ItemId 
  {
    get {
      return this.itemIdField;
    }
    set {
      this.itemIdField = value;
    }
  }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemsInStoreDataSaleCategory
{
  
  private int categoryIdField;
  
  public ItemsInStoreDataSaleCategory()
  {
  }
  
  public int CategoryId 
  {
    get {
      return this.categoryIdField;
    }
    set {
      this.categoryIdField = value;
    }
  }
}
