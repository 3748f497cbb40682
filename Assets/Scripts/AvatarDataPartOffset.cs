using System.Xml.Serialization;

[System.SerializableAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class AvatarDataPartOffset
{

  private float xField;

  private float yField;

  private float zField;

  public AvatarDataPartOffset()
  {
  }

  public float X
  {
    get
    {
      return this.xField;
    }
    set
    {
      this.xField = value;
    }
  }

  public float Y
  {
    get
    {
      return this.yField;
    }
    set
    {
      this.yField = value;
    }
  }

  public float Z
  {
    get
    {
      return this.zField;
    }
    set
    {
      this.zField = value;
    }
  }
}
