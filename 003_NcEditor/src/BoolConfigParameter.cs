/// <summary>
/// Binds one named on/off setting to a single INI entry (section, key and file) and carries the
/// unit, display property and verifier that a parameter editor can ask for. Every read and write
/// goes straight through Module1.ReadIniValue and Module1.WriteIniValue, so nothing is cached and
/// the file holds the only state.
/// </summary>
public class BoolConfigParameter
{
    protected string m_strName;
    protected string m_strSection;
    protected string m_strKey;
    protected string m_strFile;

    protected Bravevia.Utility.ParameterUnit m_nParameterUnit;
    protected Bravevia.Utility.ParameterProperty m_ParameterProperty;
    protected Bravevia.Utility.IParameterVerify m_ParameterVerify;

    public BoolConfigParameter(string strName_, string strSection_, string strKey_, string strFile_
        , Bravevia.Utility.ParameterUnit nParameterUnit_, Bravevia.Utility.ParameterProperty ParameterProperty_, Bravevia.Utility.IParameterVerify ParameterVerify_)
    {
        m_strName = strName_;
        m_strSection = strSection_;
        m_strKey = strKey_;
        m_strFile = strFile_;

        m_nParameterUnit = nParameterUnit_;
        m_ParameterProperty = ParameterProperty_;
        m_ParameterVerify = ParameterVerify_;
    }

    public virtual string GetName()
    {
        return m_strName;
    }

    public virtual bool GetValue()
    {
        // Any stored text other than exactly "0" reads as true, so "1", "yes", " 0" and the ""
        // default given for a missing key all give true.
        return Module1.ReadIniValue(m_strSection, m_strKey, "", m_strFile) != "0";
    }

    public virtual void SetValue(bool Value_)
    {
        string paraValue;

        if (Value_ == false)
        {
            paraValue = "0";
        }
        else
        {
            paraValue = "1";
        }

        // Only "0" or "1" is written, the two forms GetValue maps back to false and true.
        Module1.WriteIniValue(m_strSection, m_strKey, paraValue, m_strFile);
    }

    public virtual Bravevia.Utility.ParameterUnit GetParameterUnit()
    {
        return m_nParameterUnit;
    }

    public virtual Bravevia.Utility.ParameterProperty GetParameterProperty()
    {
        return m_ParameterProperty;
    }

    public virtual Bravevia.Utility.IParameterVerify GetIParameterVerify()
    {
        return m_ParameterVerify;
    }

    protected string GetValue_String()
    {
        return Module1.ReadIniValue(m_strSection, m_strKey, "", m_strFile);
    }

    protected void SetValue_String(string strValue_)
    {
        Module1.WriteIniValue(m_strSection, m_strKey, strValue_, m_strFile);
    }
}
