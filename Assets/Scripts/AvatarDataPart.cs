using System.Xml.Serialization;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class AvatarDataPart
{

  private string partTypeField;

  private AvatarDataPartOffset[] offsetsField;

  private string[] geometriesField;

  private string[] texturesField;

  public AvatarDataPart()
  {
  }

  public AvatarDataPart(string inPartType)
  {
    Geometries = new string[1];
    Geometries[0] = "__EMPTY__";

    Textures = new string[1];
    Textures[0] = "__EMPTY__";

    PartType = inPartType;
  }

  public string PartType
  {
    get
    {
      return this.partTypeField;
    }
    set
    {
      this.partTypeField = value;
    }
  }

  [System.Xml.Serialization.XmlArrayItemAttribute("Offset", IsNullable = false)]
  public AvatarDataPartOffset[] Offsets
  {
    get
    {
      return this.offsetsField;
    }
    set
    {
      this.offsetsField = value;
    }
  }

  [System.Xml.Serialization.XmlArrayItemAttribute("Geometry", IsNullable = false)]
  public string[] Geometries
  {
    get
    {
      return this.geometriesField;
    }
    set
    {
      this.geometriesField = value;
    }
  }

  [System.Xml.Serialization.XmlArrayItemAttribute("Texture", IsNullable = false)]
  public string[] Textures
  {
    get
    {
      return this.texturesField;
    }
    set
    {
      this.texturesField = value;
    }
  }
}
