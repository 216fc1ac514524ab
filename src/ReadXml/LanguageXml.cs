using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SelsaTia.ReadXml
{
    /// <summary>
    /// 读取语言文件. Every text of the window and the dialogs comes from Language/&lt;culture&gt;.xml
    /// beside the program, by position, in the order the file lists them.
    /// </summary>
    public static class LanguageXml
    {
        static XElement language;

        /// <summary>
        /// 载入当前语系的语言文件,没有时使用英文
        /// </summary>
        public static void LoadXml()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
            string file = Path.Combine(folder, CultureInfo.CurrentUICulture.Name + ".xml");
            if (!File.Exists(file))
            {
                file = Path.Combine(folder, "en-US.xml");
            }
            language = XElement.Load(file);
        }

        /// <summary>
        /// Texts (true) or tooltips (false) of one element, in file order.
        /// </summary>
        static List<string> Contents(XElement element, bool text)
        {
            return element.Elements(text ? "Text" : "Tip").Select(e => e.Value).ToList();
        }

        /// <summary>
        /// 按钮文字: OK, Cancel, Apply, Default, About and the window title; or the five tooltips
        /// </summary>
        public static List<string> GetButtonContents(bool text)
        {
            return Contents(language.Element("Buttons"), text);
        }

        /// <summary>
        /// 各页标题
        /// </summary>
        public static List<string> GetItemHeaders()
        {
            return language.Elements("Tab").Select(tab => (string)tab.Attribute("Header")).ToList();
        }

        /// <summary>
        /// 标题为header的页的文字(true)或提示(false)
        /// </summary>
        public static List<string> GetTextContents(string header, bool text)
        {
            return Contents(language.Elements("Tab").First(tab => (string)tab.Attribute("Header") == header), text);
        }

        /// <summary>
        /// 第index条消息
        /// </summary>
        public static string GetSingleString(int index)
        {
            return language.Element("Messages").Elements("String").ElementAt(index).Value;
        }
    }
}
