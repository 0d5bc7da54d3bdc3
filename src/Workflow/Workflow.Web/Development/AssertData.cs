using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

using System.Xml;

using VALRELIO.Runtime.DataService;

namespace VALRELIO.Development.Web.Development
{
    /// <summary>
    ///  从数据库中对数据状态进行词判断，以确定正确性
    /// </summary>
    public class AssertData
    {
        public static string EqualValue(String sTemplate, Hashtable htIDList, Hashtable htParameter)
        {
            string sRet = sTemplate;
            while (sRet.IndexOf("$") > -1)
            {
                string sOldRet = sRet;
                foreach (DictionaryEntry deTemp in htIDList)
                {
                    sRet = sRet.Replace(string.Format("$ID>{0}$", deTemp.Key.ToString()), deTemp.Value.ToString());
                }
                foreach (DictionaryEntry deTemp in htParameter)
                {
                    sRet = sRet.Replace(string.Format("{0}", deTemp.Key.ToString()), deTemp.Value.ToString());
                }
                if (sRet == sOldRet)
                {
                    break;
                }
            }
            return sRet;
        }
        public static string AssertDataContent(XmlElement elAssertTables, XmlElement elAssertData, string sDataFileDir, Hashtable parameters)
        {
            if (!System.IO.Directory.Exists(sDataFileDir))
            {
                System.IO.Directory.CreateDirectory(sDataFileDir);
            }
            string sRet = "";
            if (elAssertData.SelectNodes("assert").Count == 1 && elAssertData.SelectNodes("assert")[0].Attributes["result"] != null && elAssertData.SelectNodes("assert")[0].Attributes["result"].Value == "Exception")
            {
                return sRet;
            }
            string sFileNameExt = elAssertTables.Attributes["fileNameExt"].Value;
            if (sFileNameExt.IndexOf("$") > -1)
            {
                sFileNameExt = (string)parameters[sFileNameExt];
            }
            string sCheckDefaultTable = (elAssertTables.Attributes["defaultTable"] == null) ? null : elAssertTables.Attributes["defaultTable"].Value;
            string sCheckDBName = (elAssertTables.Attributes["dbName"] == null) ? "" : elAssertTables.Attributes["dbName"].Value;
            bool bCreateAssertData = elAssertTables.Attributes["createAsserData"] != null && elAssertTables.Attributes["createAsserData"].Value == "1";
            XmlNodeList xrlTables = elAssertTables.SelectNodes("assertTable");
            bool bIsOracle = GSqlDataAccessFactory.GetDataAccess(sCheckDBName).ConnectionString.IndexOf("Oracle.DataAccess.Client") > -1;
            if (xrlTables.Count > 0)
            {
                XmlNode elKeyValueList = elAssertTables.SelectSingleNode("assertKeyValueList");
                if (elKeyValueList != null)
                {
                    Hashtable htKeyValueList = new Hashtable();
                    Hashtable htCurrentValues = new Hashtable();
                    string sIgnorCheck = "";
                    string sCheckSQL;
                    DataSet dsData;
                    for (int nTablesCounter = 0; nTablesCounter < xrlTables.Count; nTablesCounter++)
                    {
                        string sTableDBName = (xrlTables[nTablesCounter].Attributes["dbName"] == null) ? sCheckDBName : xrlTables[nTablesCounter].Attributes["dbName"].Value;
                        string sTableName = xrlTables[nTablesCounter].Attributes["table"].Value;
                        sCheckSQL = xrlTables[nTablesCounter].Attributes["sql"].Value;
                        foreach (DictionaryEntry deTemp in parameters)
                        {
                            sCheckSQL = sCheckSQL.Replace(deTemp.Key.ToString(), deTemp.Value.ToString());
                        }
                        dsData = GSqlDataAccess.SelectDataSet(sTableDBName, sCheckSQL);

                        if (htKeyValueList.Count == 0 && elKeyValueList.Attributes["table"].Value == sTableName)
                        {
                            string sListKeyField = elKeyValueList.Attributes["key"].Value;

                            XmlNodeList xrlKeyList = elKeyValueList.SelectNodes("item");
                            XmlNodeList xrlUserCheckList = elKeyValueList.SelectNodes("item");

                            int nStart = 0;
                            for (int nRow = 0; nRow < dsData.Tables[0].Rows.Count; nRow++)
                            {
                                if (xrlKeyList[nRow].Attributes["userCode"] != null)
                                {
                                    if (nStart == 0)
                                    {
                                        nStart = nRow;
                                    }
                                    for (int nUserRow = nStart; nUserRow < xrlUserCheckList.Count; nUserRow++)
                                    {
                                        if (xrlUserCheckList[nUserRow].Attributes["userCode"] == null)
                                        {
                                            sRet += string.Format("\r\n检测设置信息没有设置检测哪条数据记录：\r\n{0}", xrlKeyList[nRow].Attributes["userCode"].Value);
                                            break;
                                        }
                                        UserInfo uiTemp = new UserInfo(xrlUserCheckList[nUserRow].Attributes["userCode"].Value);
                                        if (dsData.Tables[0].Rows[nRow]["F_EXECUTOR_ID"].ToString() == uiTemp.userID + ".S")
                                        {
                                            htKeyValueList.Add(xrlUserCheckList[nUserRow].Attributes["value"].Value, dsData.Tables[0].Rows[nRow][sListKeyField].ToString());
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    htKeyValueList.Add(xrlKeyList[nRow].Attributes["value"].Value, dsData.Tables[0].Rows[nRow][sListKeyField].ToString());
                                }
                            }
                        }

                        if (xrlTables[nTablesCounter].Attributes["ignorCheck"] != null)
                        {
                            sIgnorCheck += (sIgnorCheck == "" ? "" : "|") + xrlTables[nTablesCounter].Attributes["ignorCheck"].Value;
                        }

                        string sDataFile = System.IO.Path.Combine(sDataFileDir, String.Format("DataFile_{0}_{1}.xml", sTableName, sFileNameExt));
                        string sKeyField = xrlTables[nTablesCounter].Attributes["key"].Value;
                        
                        Hashtable htCurrentValue = new Hashtable();
                        if (!System.IO.File.Exists(sDataFile))
                        {
                            foreach (DataRow drTemp in dsData.Tables[0].Rows)
                            {
                                Hashtable htFields = new Hashtable();
                                for (int nColumn = 0; nColumn < dsData.Tables[0].Columns.Count; nColumn++)
                                {
                                    string sColName = dsData.Tables[0].Columns[nColumn].ColumnName;
                                    if (!drTemp.IsNull(sColName))
                                    {
                                        List<string> lstFieldValue = new List<string>();
                                        lstFieldValue.Add(null);
                                        lstFieldValue.Add(drTemp[sColName].ToString());
                                        htFields.Add(sColName, lstFieldValue);
                                    }
                                }
                                htCurrentValue.Add("+" + drTemp[sKeyField].ToString(),htFields);
                            }
                        }
                        else
                        {
                            DataSet dsDataFile = new DataSet();
                            dsDataFile.ReadXml(sDataFile);
                            foreach (DataRow drTemp in dsData.Tables[0].Rows)
                            {
                                Hashtable htFields = new Hashtable();
                                bool bFind = false;
                                foreach (DataRow drDatafile in dsDataFile.Tables[0].Rows)
                                {
                                    if (drDatafile[sKeyField].ToString() == drTemp[sKeyField].ToString())
                                    {
                                        bool bHadChanged = false;
                                        for (int nColumn = 0; nColumn < dsData.Tables[0].Columns.Count; nColumn++)
                                        {
                                            string sColName = dsData.Tables[0].Columns[nColumn].ColumnName;
                                            if (!drTemp.IsNull(sColName) && drDatafile.IsNull(sColName) || drTemp.IsNull(sColName) && !drDatafile.IsNull(sColName) || !drTemp.IsNull(sColName) && !drDatafile.IsNull(sColName) && drTemp[sColName].ToString() != drDatafile[sColName].ToString())
                                            {
                                                List<string> lstFieldValue = new List<string>();
                                                lstFieldValue.Add(drDatafile.IsNull(sColName)?null:drDatafile[sColName].ToString());
                                                lstFieldValue.Add(drTemp.IsNull(sColName)?null:drTemp[sColName].ToString());
                                                htFields.Add(sColName, lstFieldValue);
                                                bHadChanged = true;
                                            }
                                        }
                                        if (bHadChanged)
                                        {
                                            htCurrentValue.Add(drTemp[sKeyField].ToString(), htFields);
                                        }
                                        bFind = true;
                                        break;
                                    }
                                }
                                if (!bFind)
                                {
                                    for (int nColumn = 0; nColumn < dsData.Tables[0].Columns.Count; nColumn++)
                                    {
                                        string sColName = dsData.Tables[0].Columns[nColumn].ColumnName;
                                        if (!drTemp.IsNull(sColName))
                                        {
                                            List<string> lstFieldValue = new List<string>();
                                            lstFieldValue.Add(null);
                                            lstFieldValue.Add(drTemp[sColName].ToString());
                                            htFields.Add(sColName, lstFieldValue);
                                        }
                                    }
                                    htCurrentValue.Add("+" + drTemp[sKeyField].ToString(), htFields);
                                }
                            }
                        }
                        XmlNode xnDefaultValue = xrlTables[nTablesCounter].SelectSingleNode("assertDefault");
                        if (xnDefaultValue != null)
                        {
                            Hashtable htFields = new Hashtable();
                            for (int nColumn = 0; nColumn < dsData.Tables[0].Columns.Count; nColumn++)
                            {
                                string sColName = dsData.Tables[0].Columns[nColumn].ColumnName;
                                List<string> lstFieldValue = new List<string>();
                                lstFieldValue.Add(null);
                                lstFieldValue.Add(null);
                                htFields.Add(sColName, lstFieldValue);
                            }
                            XmlNodeList xrlDefaultDefine = xnDefaultValue.ChildNodes;
                            for (int nColumn = 0; nColumn < xrlDefaultDefine.Count; nColumn++)
                            {
                                List<string> lstFieldValue = (List<string>)htFields[xrlDefaultDefine[nColumn].Attributes["field"].Value];
                                if (xrlDefaultDefine[nColumn].Name == "equal")
                                {
                                    string sCurrentValue = EqualValue(xrlDefaultDefine[nColumn].Attributes["value"].Value, htKeyValueList, parameters);
                                    lstFieldValue[1] = sCurrentValue;
                                }
                                else if (xrlDefaultDefine[nColumn].Name == "notNull")
                                {
                                    lstFieldValue[0] = "NOT NULL";
                                }
                            }
                            htCurrentValue.Add("-1", htFields);
                        }
                        if (htCurrentValue.Count > 0)
                        {
                            htCurrentValues.Add(sTableName, htCurrentValue);
                        }

                        dsData.WriteXml(sDataFile, XmlWriteMode.WriteSchema);
                    }

                    if (bCreateAssertData)
                    {
                        Hashtable htCanNullField = new Hashtable();
                        if (elAssertTables.Attributes["canNotNull"] != null)
                        {
                            string[] sFieldList = elAssertTables.Attributes["canNotNull"].Value.Split('|');
                            for (int nField = 0; nField < sFieldList.Length; nField++)
                            {
                                htCanNullField.Add(sFieldList[nField], null);
                            }
                        }
                        Hashtable htUserCheckField = new Hashtable();
                        if (elAssertTables.Attributes["userCheck"] != null)
                        {
                            string[] sUserCheckField = elAssertTables.Attributes["userCheck"].Value.Split('|');
                            for (int nField = 0; nField < sUserCheckField.Length; nField++)
                            {
                                htUserCheckField.Add(sUserCheckField[nField], null);
                            }
    
                        }
                        string sAssertDataFile = System.IO.Path.Combine(sDataFileDir, "AssertData");
                        foreach (DictionaryEntry deTemp in parameters)
                        {
                            sAssertDataFile += "_" + deTemp.Value.ToString();
                        }
                        sAssertDataFile += ".xml";
                        XmlDocument doDoc = new XmlDocument();
                        if (System.IO.File.Exists(sAssertDataFile))
                        {
                            doDoc.Load(sAssertDataFile);
                        }
                        else
                        {
                            doDoc.LoadXml(@"<?xml version='1.0'?><config/>");
                        }

                        XmlElement elex = doDoc.CreateElement("asserts");

                        foreach (DictionaryEntry deTable in htCurrentValues)
                        {
                            Hashtable htRecords = (Hashtable)htCurrentValues[deTable.Key];
                            Hashtable htDefault = null;
                            if (htRecords.ContainsKey("-1"))
                            {
                                htDefault = (Hashtable)htRecords["-1"];
                            }
                            foreach (DictionaryEntry deRecord in htRecords)
                            {
                                if (deRecord.Key.ToString() == "-1")
                                {
                                    continue;
                                }
                                string sKeyValue = deRecord.Key.ToString().IndexOf("+") == -1 ? deRecord.Key.ToString() : deRecord.Key.ToString().Substring(1);
                                XmlElement elAssert = doDoc.CreateElement("assert");
                                if (deTable.Key.ToString() != sCheckDefaultTable)
                                {
                                    elAssert.SetAttribute("table", deTable.Key.ToString());
                                }
                                foreach (DictionaryEntry deValueKey in htKeyValueList)
                                {
                                    if (deValueKey.Value.ToString() == sKeyValue)
                                    {
                                        elAssert.SetAttribute("value", "$ID>" + deValueKey.Key.ToString() + "$");
                                        break;
                                    }
                                }
                                Hashtable htFields = (Hashtable)htRecords[deRecord.Key];
                                if(deRecord.Key.ToString().IndexOf("+") > -1 && htDefault != null)
                                {
                                    foreach (DictionaryEntry deDefault in htDefault)
                                    {
                                        if (((List<string>)htDefault[deDefault.Key])[0] == "NOT NULL" || !string.IsNullOrEmpty(((List<string>)htDefault[deDefault.Key])[1]))
                                        {
                                            if (!htFields.ContainsKey(deDefault.Key.ToString()))
                                            {
                                                XmlElement elField = doDoc.CreateElement("null");
                                                elField.SetAttribute("field", deDefault.Key.ToString());
                                                elAssert.AppendChild(elField);
                                            }
                                        }
                                    }
                                }
                                foreach (DictionaryEntry deField in htFields)
                                {
                                    List<string> lstFieldValue = (List<string>)deField.Value;
                                    if (htDefault != null && htDefault.ContainsKey(deField.Key))
                                    {
                                        List<string> lstDefaultValue = (List<string>)htDefault[deField.Key];
                                        if (lstDefaultValue[0] == "NOT NULL" && !string.IsNullOrEmpty(lstFieldValue[1]) || lstDefaultValue[1] == lstFieldValue[1])
                                        {
                                            continue;
                                        }
                                    }
                                    if (lstFieldValue[1] == null)
                                    {
                                        XmlElement elField = doDoc.CreateElement("null");
                                        elField.SetAttribute("field", deField.Key.ToString());
                                        elAssert.AppendChild(elField);
                                    }
                                    else if (htCanNullField.ContainsKey(deField.Key))
                                    {
                                        XmlElement elField = doDoc.CreateElement("notNull");
                                        elField.SetAttribute("field", deField.Key.ToString());
                                        elField.SetAttribute("maybe", "1");
                                        elAssert.AppendChild(elField);
                                    }
                                    else
                                    {
                                        bool bEqualValue = false;
                                        foreach (DictionaryEntry deUserCheck in htUserCheckField)
                                        {
                                            if (deField.Key.ToString().IndexOf(deUserCheck.Key.ToString()) == 0)
                                            {
                                                if (deField.Key.ToString() == deUserCheck.Key.ToString() + elAssertTables.Attributes["userCheckKey"].Value)
                                                {
                                                    string[] sUserIDValues = ((List<string>)deField.Value)[1].Split('/');
                                                    if (sUserIDValues[sUserIDValues.Length - 1].IndexOf(".S") > -1)
                                                    {
                                                        string sUserId = sUserIDValues[sUserIDValues.Length - 1].Split('.')[0];
                                                        string sUserSQL = string.Format("SELECT F_CODE FROM T_ORG_USER WHERE F_USER_ID={0}", long.Parse(sUserId));
                                                        DataSet dsGetUser = GSqlDataAccess.SelectDataSet("valrelio_org", sUserSQL);
                                                        string sUserCode = dsGetUser.Tables[0].Rows[0]["F_CODE"].ToString().ToLower();
                                                        XmlElement elField = doDoc.CreateElement("userCheck");
                                                        elField.SetAttribute("field", deUserCheck.Key.ToString() + "*");
                                                        elField.SetAttribute("value", sUserCode);
                                                        elAssert.AppendChild(elField);
                                                    }
                                                    else
                                                    {
                                                        string sDeptId = sUserIDValues[sUserIDValues.Length - 1].Split('.')[0];
                                                        string sDeptSQL = string.Format("SELECT F_CODE FROM T_ORG_DEPT WHERE F_DEPT_ID={0}", long.Parse(sDeptId));
                                                        DataSet dsGetDept = GSqlDataAccess.SelectDataSet("valrelio_org", sDeptSQL);
                                                        string sDeptCode = dsGetDept.Tables[0].Rows[0]["F_CODE"].ToString().ToLower();
                                                        XmlElement elField = doDoc.CreateElement("userCheck");
                                                        elField.SetAttribute("field", deUserCheck.Key.ToString() + "*");
                                                        elField.SetAttribute("value", sDeptCode);
                                                        elField.SetAttribute("dept", "1");
                                                        elAssert.AppendChild(elField);
                                                    }
                                                }
                                                bEqualValue = true;
                                                break;
                                            }
                                        }
                                        if (!bEqualValue)
                                        {
                                            string sValueKey = "";
                                            foreach (DictionaryEntry deValueKey in htKeyValueList)
                                            {
                                                if (deValueKey.Value.ToString() == lstFieldValue[1])
                                                {
                                                    sValueKey = "$ID>" + deValueKey.Key.ToString() + "$";
                                                    break;
                                                }
                                            }
                                            if (sValueKey == "")
                                            {
                                                foreach (DictionaryEntry deValue in parameters)
                                                {
                                                    if (lstFieldValue[1].IndexOf(deValue.Value.ToString()) > -1 && sValueKey == "")
                                                    {
                                                        sValueKey = lstFieldValue[1];
                                                    }
                                                    while (sValueKey.IndexOf(deValue.Value.ToString()) > -1)
                                                    {
                                                        sValueKey = sValueKey.Replace(deValue.Value.ToString(), deValue.Key.ToString());
                                                    }
                                                }
                                            }
                                            XmlElement elField = doDoc.CreateElement("equal");
                                            elField.SetAttribute("field", deField.Key.ToString());
                                            elField.SetAttribute("value", sValueKey == "" ? lstFieldValue[1] : sValueKey);
                                            elAssert.AppendChild(elField);
                                        }
                                    }
                                 }
                                 elex.AppendChild(elAssert);
                            }
                        }
                        doDoc.DocumentElement.AppendChild(elex);
                        doDoc.Save(sAssertDataFile);
                        return sRet;
                    }

                    XmlNodeList xrlAssertList = elAssertData.SelectNodes("asserts/assert");
                    if (xrlAssertList.Count > 0)
                    {
                        for (int nAssertCounter = 0; nAssertCounter < xrlAssertList.Count; nAssertCounter++)
                        {
                            string sAssertTableField = xrlAssertList[nAssertCounter].Attributes["table"] == null ? sCheckDefaultTable : xrlAssertList[nAssertCounter].Attributes["table"].Value;
                            if (String.IsNullOrWhiteSpace(sAssertTableField))
                            {
                                sRet += string.Format("\r\n检测设置信息没有设置检测哪个数据表：\r\n{0}", xrlAssertList[nAssertCounter].OuterXml);
                                break;
                            }
                            else
                            {
                                if (xrlAssertList[nAssertCounter].Attributes["value"] == null)
                                {
                                    sRet += string.Format("\r\n检测设置信息没有设置检测哪条数据记录：\r\n{0}", xrlAssertList[nAssertCounter].OuterXml);
                                    break;
                                }
                                else
                                {
                                    string sCurrentValue = EqualValue(xrlAssertList[nAssertCounter].Attributes["value"].Value,htKeyValueList,parameters);
                                    Hashtable htValues = (Hashtable)htCurrentValues[sAssertTableField] ?? new Hashtable();
                                    bool bIsNew = htValues.ContainsKey("+" + sCurrentValue);
                                    Hashtable htAssertValues = bIsNew?(Hashtable)htValues["+" + sCurrentValue]:(Hashtable)htValues[sCurrentValue];
                                    if (htAssertValues == null)
                                    {
                                        sRet += string.Format("\r\n记录 {0}({1}) 没有变化。", xrlAssertList[nAssertCounter].Attributes["value"].Value, sCurrentValue);
                                        break;
                                    }
                                    Hashtable htIgnorList = new Hashtable();
                                    for (int nField = 0; nField < xrlAssertList[nAssertCounter].ChildNodes.Count; nField++)
                                    {
                                        XmlNode xnCurrentAssert = xrlAssertList[nAssertCounter].ChildNodes[nField];
                                        bool bCheckValue = true;
                                        string sFieldName = "";
                                        if (xnCurrentAssert.Name == "equal")
                                        {
                                            sFieldName = xnCurrentAssert.Attributes["field"].Value;
                                            if (htAssertValues.ContainsKey(sFieldName))
                                            {
                                                List<string> lstData = (List<string>)htAssertValues[sFieldName];
                                                string sValue = EqualValue(xrlAssertList[nAssertCounter].ChildNodes[nField].Attributes["value"].Value, htKeyValueList, parameters);
                                                if (xrlAssertList[nAssertCounter].ChildNodes[nField].Attributes["valueOracle"] != null)
                                                {
                                                    if (bIsOracle)
                                                    {
                                                        sValue = EqualValue(xrlAssertList[nAssertCounter].ChildNodes[nField].Attributes["valueOracle"].Value, htKeyValueList, parameters);
                                                    }
                                                }
                                                string sSQLValue = lstData[1];
                                                if (xrlAssertList[nAssertCounter].ChildNodes[nField].Attributes["include"] != null && xrlAssertList[nAssertCounter].ChildNodes[nField].Attributes["include"].Value == "1")
                                                {
                                                    if (sSQLValue.IndexOf(sValue) == -1)
                                                    {
                                                        sRet += string.Format("\r\n记录 {4}({0}) 的字段 {1} 的内容应该包含 \"{2}\"，但结果却是 \"{3}\"。", sCurrentValue, sFieldName, sValue, sSQLValue, xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                    }
                                                }
                                                else if (sValue != sSQLValue)
                                                {
                                                    if (xrlAssertList[nAssertCounter].ChildNodes[nField].Attributes["ignore"] != null)
                                                    {
                                                        sValue = sValue.Replace(xrlAssertList[nAssertCounter].ChildNodes[nField].Attributes["ignore"].Value, "");
                                                        sSQLValue = sSQLValue.Replace(xrlAssertList[nAssertCounter].ChildNodes[nField].Attributes["ignore"].Value, "");
                                                    }
                                                    if (sValue != sSQLValue)
                                                    {
                                                        sRet += string.Format("\r\n记录 {4}({0}) 的字段 {1} 的内容应该为 \"{2}\"，但结果却是 \"{3}\"。", sCurrentValue, sFieldName, sValue, sSQLValue, xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                sRet += string.Format("\r\n记录 {3}({0}) 中没有包含字段 {1} 的内容，该值{2}。", sCurrentValue, sFieldName, bIsNew ? "实际为空" : "没有变化", xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                            }
                                        }
                                        else if (xnCurrentAssert.Name == "notNull")
                                        {
                                            sFieldName = xnCurrentAssert.Attributes["field"].Value;
                                            bool bCanBeNull = xnCurrentAssert.Attributes["maybe"] != null && xnCurrentAssert.Attributes["maybe"].Value == "1";
                                            if (htAssertValues.ContainsKey(sFieldName))
                                            {
                                                List<string> lstData = (List<string>)htAssertValues[sFieldName];
                                                if (lstData[1] == null || lstData[1] == "")
                                                {
                                                    sRet += string.Format("\r\n记录 {2}({0}) 的字段 {1} 的内容应该不应该为空，但结果却是空。", sCurrentValue, sFieldName, xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                }
                                            }
                                            else
                                            {
                                                if (!bCanBeNull)
                                                {
                                                    sRet += string.Format("\r\n记录 {3}({0}) 中没有包含字段 {1} 的内容，检测其不为空时出错，该值{2}。", sCurrentValue, sFieldName, bIsNew ? "实际为空" : "没有变化", xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                }
                                            }
                                        }
                                        else if (xnCurrentAssert.Name == "null")
                                        {
                                            sFieldName = xnCurrentAssert.Attributes["field"].Value;
                                            if (htAssertValues.ContainsKey(sFieldName))
                                            {
                                                List<string> lstData = (List<string>)htAssertValues[sFieldName];
                                                if (lstData[1] != null && lstData[1] != "")
                                                {
                                                    sRet += string.Format("\r\n记录 {3}({0}) 的字段 {1} 的内容应该为空，但结果却是 {2}。", sCurrentValue, sFieldName, lstData[1], xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                }
                                            }
                                        }
                                        else if (xnCurrentAssert.Name == "userCheck")
                                        {
                                            bCheckValue = false;
                                            string[] sCheckValues = new string[] { "ID", "FID", "FNAME", "DPTNAME","NAME" };
                                            object oTempUser;
                                            if (xnCurrentAssert.Attributes["dept"] != null)
                                            {
                                                oTempUser = new DeptInfo(xnCurrentAssert.Attributes["value"].Value);
                                            }
                                            else
                                            {
                                                oTempUser = new UserInfo(xnCurrentAssert.Attributes["value"].Value);
                                            }
                                            bool bNoError = false;
                                            for (int nSubField = 0; nSubField < sCheckValues.Length; nSubField++)
                                            {
                                                sFieldName = xnCurrentAssert.Attributes["field"].Value.Replace("*", sCheckValues[nSubField]);
                                                if (!htAssertValues.ContainsKey(sFieldName))
                                                {
                                                    sRet += string.Format("\r\n记录 {3}({0}) 中没有包含字段 {1} 的内容，该值{2}。", sCurrentValue, sFieldName, bIsNew ? "实际为空" : "没有变化", xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                    break;
                                                }
                                                else
                                                {
                                                    if (!bNoError)
                                                    {
                                                        List<string> lstData = (List<string>)htAssertValues[sFieldName];
                                                        string sTempValue = "";
                                                        switch (nSubField)
                                                        {
                                                            case 0:
                                                                sTempValue = (oTempUser is UserInfo) ? ((UserInfo)oTempUser).userID.ToString() + ".S" : ((DeptInfo)oTempUser).deptID + ".D";
                                                                break;
                                                            case 1:
                                                                sTempValue = (oTempUser is UserInfo) ? ((UserInfo)oTempUser).userFID : ((DeptInfo)oTempUser).deptFID;
                                                                break;
                                                            case 2:
                                                                sTempValue = (oTempUser is UserInfo) ? ((UserInfo)oTempUser).userFName : ((DeptInfo)oTempUser).deptFName;
                                                                break;
                                                            case 3:
                                                                sTempValue = (oTempUser is UserInfo) ? ((UserInfo)oTempUser).userDptName : ((DeptInfo)oTempUser).deptName;
                                                                break;
                                                            case 4:
                                                                sTempValue = (oTempUser is UserInfo) ? ((UserInfo)oTempUser).userName : ((DeptInfo)oTempUser).deptName;
                                                                break;
                                                        }
                                                        if (nSubField == 0 && (sTempValue == lstData[1] || sTempValue + ".T" == lstData[1]))
                                                        {
                                                            bNoError = true;
                                                        }
                                                        else
                                                        {
                                                            if (sTempValue != lstData[1])
                                                            {
                                                                sRet += string.Format("\r\n记录 {4}({0}) 的字段 {1} 的内容应该为 \"{2}\"，但结果却是 \"{3}\"。", sCurrentValue, sFieldName, sTempValue, lstData[1], xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    htIgnorList.Add(sFieldName, null);
                                                    htAssertValues.Remove(sFieldName);
                                                    if (htAssertValues.Count == 0)
                                                    {
                                                        htValues.Remove(bIsNew ? "+" + sCurrentValue : sCurrentValue);
                                                    }
                                                    if (htValues.Count == 0)
                                                    {
                                                        htCurrentValues.Remove(sAssertTableField);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            bCheckValue = false;
                                            sRet += string.Format("\r\n未知的数据校验项：{0}", xnCurrentAssert.OuterXml);
                                        }
                                        if (bCheckValue || sIgnorCheck.IndexOf("|" + sFieldName + "|")>-1)
                                        {
                                            htIgnorList.Add(sFieldName,null);
                                            htAssertValues.Remove(sFieldName);
                                            if (htAssertValues.Count == 0)
                                            {
                                                htValues.Remove(bIsNew ? "+" + sCurrentValue : sCurrentValue);
                                            }
                                            if (htValues.Count == 0)
                                            {
                                                htCurrentValues.Remove(sAssertTableField);
                                            }
                                        }
                                    }
                                    if (sIgnorCheck != "")
                                    {
                                        string[] sIgnoreFields = sIgnorCheck.Split('|');
                                        for (int nField = 0; nField < sIgnoreFields.Length; nField++)
                                        {
                                            htAssertValues.Remove(sIgnoreFields[nField]);
                                        }
                                    }
                                    if (htAssertValues.Count == 0)
                                    {
                                        htValues.Remove(bIsNew ? "+" + sCurrentValue : sCurrentValue);
                                    }
                                    if (htValues.Count == 0)
                                    {
                                        htCurrentValues.Remove(sAssertTableField);
                                    }

                                    if (bIsNew && htAssertValues.Count > 0 && htValues.ContainsKey("-1")) 
                                    {
                                        Hashtable htDefaultValues = (Hashtable)htValues["-1"];
                                        foreach (DictionaryEntry deDefaultValue in htDefaultValues)
                                        {
                                            if (htIgnorList.ContainsKey(deDefaultValue.Key))
                                            {
                                                continue;
                                            }
                                            List<string> lstDefaultValue = (List<string>)htDefaultValues[deDefaultValue.Key];
                                            if (htAssertValues.ContainsKey(deDefaultValue.Key))
                                            {
                                                if (string.IsNullOrEmpty(lstDefaultValue[0]))
                                                {
                                                    string sValue = lstDefaultValue[1];
                                                    List<string> lstData = (List<string>)htAssertValues[deDefaultValue.Key];
                                                    string sSQLValue = lstData[1];
                                                    if (sValue != sSQLValue)
                                                    {
                                                        sRet += string.Format("\r\n记录 {4}({0}) 的字段 {1} 的内容应该为 \"{2}\"，但结果却是 \"{3}\"。", sCurrentValue, deDefaultValue.Key.ToString(), sValue, sSQLValue, xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                        break;
                                                    }
                                                }
                                                htAssertValues.Remove(deDefaultValue.Key);
                                                if (htAssertValues.Count == 0)
                                                {
                                                    htValues.Remove(bIsNew ? "+" + sCurrentValue : sCurrentValue);
                                                }
                                                if (htValues.Count == 0)
                                                {
                                                    htCurrentValues.Remove(sAssertTableField);
                                                }
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(lstDefaultValue[0]))
                                                {
                                                    sRet += string.Format("\r\n记录 {3}({0}) 中没有包含字段 {1} 的内容，该值{2}，实际上不该为空。", sCurrentValue, deDefaultValue.Key.ToString(), "实际为空", xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                    break;
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(lstDefaultValue[1]))
                                                    {
                                                        sRet += string.Format("\r\n记录 {4}({0}) 中没有包含字段 {1} 的内容，该值{2}，实际上该值应该为 {3}。", sCurrentValue, deDefaultValue.Key.ToString(), "实际为空", lstDefaultValue[1], xrlAssertList[nAssertCounter].Attributes["value"].Value);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (sRet != "")
                                    {
                                        break;
                                    }
                                }
                        }
                    }
                        string sEmptyTables = "";
                        foreach (DictionaryEntry deTables in htCurrentValues)
                        {
                            Hashtable htTempValues = (Hashtable)deTables.Value;
                            htTempValues.Remove("-1");
                            if (htTempValues.Count == 0)
                            {
                                sEmptyTables += (sEmptyTables == "" ? "" : "|") + deTables.Key.ToString();
                            }
                        }
                        if (sEmptyTables != "")
                        {
                            string[] sTables = sEmptyTables.Split('|');
                            for(int nTable = 0;nTable<sTables.Length;nTable++)
                            {
                                htCurrentValues.Remove(sTables[nTable]);
                            }
                        }
                        foreach (DictionaryEntry deTables in htCurrentValues)
                        {
                            sRet += string.Format("\r\n{0} 还有未校验的数据。", deTables.Key);
                            foreach (DictionaryEntry deTable in (Hashtable)deTables.Value)
                            {
                                sRet += string.Format("\r\n记录 {0} 以下字段还未进行校验：",deTable.Key);
                                foreach (DictionaryEntry deField in (Hashtable)deTable.Value)
                                {
                                    sRet += string.Format("\r\n字段 {0} --> Org: {1}      Current --> {2}",deField.Key,((List<string>)deField.Value)[0],((List<string>)deField.Value)[1]);
                                }
                            }
                        }
                    }
                    else
                    {
                        sRet = string.Format("检验数据中没有包含 assert 项。\r\n{0}", elAssertData.InnerXml);
                    }
                }
                else
                {
                    sRet = string.Format("没有设置ID列表获取配置信息。\r\n{0}", elAssertTables.InnerXml);
                }
            }
            else
            {
                sRet = string.Format("没有设置关注的数据表信息。\r\n{0}", elAssertTables.InnerXml);
            }
            return sRet;
        }
    }
}
