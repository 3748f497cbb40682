using System.Xml.Serialization;
using System;

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
public class ItemAttribute
{
  
  private int attributeIDField;
  
  private string attributeNameField;
  
  private Nullable<int> attributeTypeIDField;
  
  private string attributeTypeNameField;
  
  public ItemAttribute()
  {
  }
  
  public int AttributeId 
  {
    get {
      return this.attributeIDField;
    }
    set {
      this.attributeIDField = value;
    }
  }
  
  public string AttributeName 
  {
    get {
      return this.attributeNameField;
    }
    set {
      this.attributeNameField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
  public Nullable<int> AttributeTypeId 
  {
    get {
      return this.attributeTypeIDField;
    }
    set {
      this.attributeTypeIDField = value;
    }
  }
  
  [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
  public string AttributeTypeName 
  {
    get {
      return this.attributeTypeNameField;
    }
    set {
      this.attributeTypeNameField = value;
    }
  }
}
