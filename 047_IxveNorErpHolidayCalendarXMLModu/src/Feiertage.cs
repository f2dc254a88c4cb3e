namespace IxveNor.Erp.HolidayCalendarXMLModule
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("Feiertage", Namespace="", IsNullable=false)]
    public class Feiertage {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Feiertag", Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public FeiertageFeiertag[] Feiertag;
    }
}
