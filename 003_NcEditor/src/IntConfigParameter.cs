/*
 * Binds one named integer setting to an INI entry, reading and converting it through Module1 on
 * each call with no cache, and writing it back as text with Convert.ToString. It also hands a
 * parameter editor the unit, display property and verifier given at construction, and lets
 * subclasses read and write the raw text of the same entry.
 */
using System;

public class IntConfigParameter
{
    protected string m_strName;
    protected string m_strSection;
    protected string m_strKey;
    protected string m_strFile;

    protected Bravevia.Utility.ParameterUnit m_nParameterUnit;
    protected Bravevia.Utility.ParameterProperty m_ParameterProperty;
    protected Bravevia.Utility.IParameterVerify m_ParameterVerify;

    public IntConfigParameter(string strName_, string strSection_, string strKey_, string strFile_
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

    public virtual int GetValue()
    {
        // A missing or empty entry reads as zero; a decimal or non-numeric entry makes Convert.ChangeType throw.
        string strValue = Module1.ReadIniValue(m_strSection, m_strKey, "", m_strFile);
        if (string.IsNullOrEmpty(strValue))
            return default(int);
        return (int)Convert.ChangeType(strValue, typeof(int));
    }

    public virtual void SetValue(int Value_)
    {
        // The value is written as decimal text, e.g. 250 as "250", which GetValue reads back as
        // the same number.
        String paraValue = Convert.ToString(Value_);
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
        // Raw text of the entry for subclasses that need another format, passing "" as the
        // default.
        return Module1.ReadIniValue(m_strSection, m_strKey, "", m_strFile);
    }

    protected void SetValue_String(string strValue_)
    {
        Module1.WriteIniValue(m_strSection, m_strKey, strValue_, m_strFile);
    }
}
