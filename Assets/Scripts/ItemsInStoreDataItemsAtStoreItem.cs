using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemsInStoreDataItemsAtStoreItem
{
  
  private int itemIdField;
  
  private string itemNameField;
  
  private string assetNameField;
  
  private string iconNameField;
  
  private ItemsInStoreDataItemsAtStoreItemRollover rolloverField;
  
  private string descriptionField;
  
  private ItemsInStoreDataItemsAtStoreItemPart partField;
  
  private ItemsInStoreDataItemsAtStoreItemTexture[] textureField;
  
  private ItemsInStoreDataItemsAtStoreItemCategory[] categoryField;
  
  private ItemsInStoreDataItemsAtStoreItemRelationship[] relationshipField;
  
  private Nullable<int> rankIdField;
  
  private bool lockedField;
  
  private float costField;
  
  private int usesField;
  
  private int inventoryMaxField;
  
  private int creativePointsField;
  
  private ItemAttribute[] attributeField;
  
  private static readonly Dictionary<Type, XmlSerializer> copySerializers = new Dictionary<Type, XmlSerializer>();
  
  public ItemsInStoreDataItemsAtStoreItem()
  {
  }
  
  public TYPE CopyTo<TYPE>() where TYPE : class
  {
  	UTF8Encoding encoder = new UTF8Encoding();
  	System.IO.MemoryStream ms = new MemoryStream();
    System.IO.StreamWriter sw = new System.IO.StreamWriter(ms, encoder);
    
    XmlSerializer srTo = new XmlSerializer(typeof(ItemsInStoreDataItemsAtStoreItem));
    srTo.Serialize(sw, this);
    
    StringReader reader = new StringReader( encoder.GetString( ms.ToArray() ) );
    XmlSerializer ser;
    lock (copySerializers) {
        if (!copySerializers.TryGetValue(typeof(TYPE), out ser)) {
            ser = new XmlSerializer(typeof(TYPE), new XmlRootAttribute("ItemsInStoreDataItemsAtStoreItem"));
            copySerializers[typeof(TYPE)] = ser;
        }
    }
    TYPE result;
    try {
        result = (TYPE) ser.Deserialize(reader);
    } catch (Exception e) {
        Debug.LogError("Deserialize error = " + e.ToString());
        result = null;
    }
    return result;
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
  
  public string ItemName 
  {
    get {
      return this.itemNameField;
    }
    set {
      this.itemNameField = value;
    }
  }
  
  public string AssetName 
  {
    get {
      return this.assetNameField;
    }
    set {
      this.assetNameField = value;
    }
  }
  
  public string IconName 
  {
    get {
      return this.iconNameField;
    }
    set {
      this.iconNameField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
  public ItemsInStoreDataItemsAtStoreItemRollover Rollover 
  {
    get {
      return this.rolloverField;
    }
    set {
      this.rolloverField = value;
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
  
  [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
  public ItemsInStoreDataItemsAtStoreItemPart Part 
  {
    get {
      return this.partField;
    }
    set {
      this.partField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute("Texture")]
  public ItemsInStoreDataItemsAtStoreItemTexture[] Texture 
  {
    get {
      return this.textureField;
    }
    set {
      this.textureField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute("Category")]
  public ItemsInStoreDataItemsAtStoreItemCategory[] Category 
  {
    get {
      return this.categoryField;
    }
    set {
      this.categoryField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute("Relationship")]
  public ItemsInStoreDataItemsAtStoreItemRelationship[] Relationship 
  {
    get {
      return this.relationshipField;
    }
    set {
      this.relationshipField = value;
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
  
  public bool Locked 
  {
    get {
      return this.lockedField;
    }
    set {
      this.lockedField = value;
    }
  }
  
  public float Cost 
  {
    get {
      return this.costField;
    }
    set {
      this.costField = value;
    }
  }
  
  public int Uses 
  {
    get {
      return this.usesField;
    }
    set {
      this.usesField = value;
    }
  }
  
  public int InventoryMax 
  {
    get {
      return this.inventoryMaxField;
    }
    set {
      this.inventoryMaxField = value;
    }
  }
  
  public int CreativePoints 
  {
    get {
      return this.creativePointsField;
    }
    set {
      this.creativePointsField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute("Attribute")]
  public ItemAttribute[] Attribute 
  {
    get {
      return this.attributeField;
    }
    set {
      this.attributeField = value;
    }
  }
  
  public ItemsInStoreDataItemsAtStoreItemTexture FindTextureByTypeName(string typeName)
  {
  	foreach(ItemsInStoreDataItemsAtStoreItemTexture tex in Texture)
  	{
  		if(typeName == tex.TextureTypeName)
  		return tex;
  	}
  	
  	return null;
  }
  
  public string GetTextureNameNoPath(string typeName)
  {
  	ItemsInStoreDataItemsAtStoreItemTexture tex = FindTextureByTypeName(typeName);
  	if(tex == null) return "";
  	
  	string[] splitName = tex.TextureName.Split('/');
  	if(splitName.Length == 3) // should be 3 parts, name is given such as TEX/HUES/DEFAULT
  	{
  		return splitName[1] + "/" + splitName[2];
  	}
  	
  	return "";
  }
  
  public string GetTextureName(string typeName)
  {
  	ItemsInStoreDataItemsAtStoreItemTexture tex = FindTextureByTypeName(typeName);
  	if(tex == null) return "";
  	
  	return tex.TextureName;
  }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemsInStoreDataItemsAtStoreItemRollover
{
  
  private string dialogNameField;
  
  private string bundleField;
  
  public ItemsInStoreDataItemsAtStoreItemRollover()
  {
  }
  
  public string DialogName 
  {
    get {
      return this.dialogNameField;
    }
    set {
      this.dialogNameField = value;
    }
  }
  
  public string Bundle 
  {
    get {
      return this.bundleField;
    }
    set {
      this.bundleField = value;
    }
  }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemsInStoreDataItemsAtStoreItemPart
{
  
  private string partNameField;
  
  private string iconNameField;
  
  private string geometry2Field;
  
  public ItemsInStoreDataItemsAtStoreItemPart()
  {
  }
  
  public string PartName 
  {
    get {
      return this.partNameField;
    }
    set {
      this.partNameField = value;
    }
  }
  
  public string IconName 
  {
    get {
      return this.iconNameField;
    }
    set {
      this.iconNameField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
  public string Geometry2 
  {
    get {
      return this.geometry2Field;
    }
    set {
      this.geometry2Field = value;
    }
  }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemsInStoreDataItemsAtStoreItemTexture
{
  
  private string textureNameField;
  
  private string textureTypeNameField;
  
  private Nullable<float> offsetXField;
  
  private Nullable<float> offsetYField;
  
  public ItemsInStoreDataItemsAtStoreItemTexture()
  {
  }
  
  public string TextureName 
  {
    get {
      return this.textureNameField;
    }
    set {
      this.textureNameField = value;
    }
  }
  
  public string TextureTypeName 
  {
    get {
      return this.textureTypeNameField;
    }
    set {
      this.textureTypeNameField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
  public Nullable<float> OffsetX 
  {
    get {
      return this.offsetXField;
    }
    set {
      this.offsetXField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
  public Nullable<float> OffsetY 
  {
    get {
      return this.offsetYField;
    }
    set {
      this.offsetYField = value;
    }
  }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemsInStoreDataItemsAtStoreItemCategory
{
  
  private int categoryIdField;
  
  private string categoryNameField;
  
  private string iconNameField;
  
  public ItemsInStoreDataItemsAtStoreItemCategory()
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
  
  public string CategoryName 
  {
    get {
      return this.categoryNameField;
    }
    set {
      this.categoryNameField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
  public string IconName 
  {
    get {
      return this.iconNameField;
    }
    set {
      this.iconNameField = value;
    }
  }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemsInStoreDataItemsAtStoreItemRelationship
{
  
  private string typeField;
  
  private int itemIdField;
  
  public ItemsInStoreDataItemsAtStoreItemRelationship()
  {
  }
  
  public string Type 
  {
    get {
      return this.typeField;
    }
    set {
      this.typeField = value;
    }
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
