/*
 * Packs every bound value of a multi-binding, plus typed constants parsed from the
 * ConverterParameter, into one Dictionary that the target receives as a single object. Bound
 * values go in first, under keys context1, context2 and so on. Parameter entries are then written
 * by name, so a later entry with an existing name replaces the earlier value. A null values array
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace UltData.Converters
{
    public class MultiParameterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targettype, object parameter, System.Globalization.CultureInfo culture)
        {
            #region IMultiValueConverter（多值转换器）Convert(object[] values方法)注意：
            //1、Binding中有MultiBinding.Bindings属性，它表示一组Binding集合。
            //2、IMultiValueConverter转换器可以收集MultiBinding.Bindings绑定集合中的属性值（绑定可用来绑定控件和数据源之间的关系）。
            //收集好之后放在数据对象中。
            //3、隐藏条件：当values不等于null时才会收集（收到的是控件（有可能是TextBox也有可能不是）中的Text属性值）

            //当原来的数据对象（不由自己定义）不能满足我们的需求时，我们可以选择创建自己的数据对象。也就是把收集到的控件和数据源之间的 
            //关系放在Dictionary中，然后把Dictionary对象返回给Convert。（多种数据通过key--value键值对来传递处理）
            #endregion

            #region ConverterParameter
            //提供了 ConverterParameter这样的参数，它允许在构造集合条件的时候可以加进去，我们可以自定义一些条件，而不是把这些条件在 
            //IMultiValueConverter中“写死”。
            //ConverterParameter形如：
            //ConverterParameter=”prama1:1:i|prama2:2:i|prama3:3:i|”或者ConverterParameter=”prama1:a:s|prama2:b:s|prama3:c:s”，这条件只是一个附加的条件，只要符合Regex的表达式就可以
            //prama1:1:i中，prama1为IMultiValueConverter中回调函数Dictionary的Key值，1表示具体的附加值，i（如prama1:a:s）表示值的类型
            #endregion

            if (values != null)
            {
                // A non-string parameter makes this cast throw. A null parameter simply skips the
                // constant parsing.
                string prama = (string)parameter;

                //不管ConverterParameter=string.Empty或者没有为ConverterParameter赋值都会获得下面创建的实例，并赋状值给其Dictionay类型的变量dic
                if (!string.IsNullOrEmpty(prama) || values != null)
                {
                    //创建一个Dictionary,用收集而来的数据填充Dictionary
                    Dictionary<string, Object> dic = new Dictionary<string, object>();
                    // Keys start at 1: values ['a', 5] become context1 = 'a' and context2 = 5.
                    int i = 1;
                    foreach (var item in values)
                    {
                        //key为context(context1---context2---context3---context4)

                        dic.Add("context" + i, item);
                        i++;
                    }
                    //为条件准备的附加参数
                    //如“prama1:1:i|prama2:2:i|prama3:3:i|”或者“prama1:a:s|prama2:b:s|prama3:c:s”只要符合Regex的表达式就可以
                    if (!string.IsNullOrEmpty(prama))
                    {
                        //收集条件
                        foreach (Match item in Regex.Matches(prama, "[^\\|]+"))
                        {
                            //对于prama1:1:i|prama2:2:i|prama3:3:i|这样的条件就很容易收集了，将prama作为dic的key即可
                            Match conditionMatch = Regex.Match(item.Value, "(?<name>[^:]+):(?<val>[^:]+):(?<type>[^\\|]+)");
                            // Pieces without two colons fail the match and are skipped. A trailing
                            // '|' adds no empty piece, because the outer pattern needs at least
                            // one character.
                            if (conditionMatch.Success)
                            {
                                // Type codes are case-sensitive. 'i' and 'b' are parsed, and every
                                // other code, such as 'I' or 's', keeps the text as a string.
                                switch (conditionMatch.Groups["type"].Value)
                                {
                                    case "i"://类型1
                                        // int.Parse and bool.Parse throw on bad text, for example
                                        // 'count:x:i', and the exception propagates out of
                                        // Convert.
                                        dic[conditionMatch.Groups["name"].Value] = int.Parse(conditionMatch.Groups["val"].Value);
                                        break;
                                    case "b"://类型2
                                        dic[conditionMatch.Groups["name"].Value] = bool.Parse(conditionMatch.Groups["val"].Value);
                                        break;
                                    default://类型3
                                        // Entries are written with the indexer rather than Add, so
                                        // a name like context1 or a repeated name overwrites the
                                        // earlier value instead of throwing.
                                        dic[conditionMatch.Groups["name"].Value] = conditionMatch.Groups["val"].Value;
                                        break;
                                }
                            }
                        }
                    }
                    // Example: values ['a'] with parameter 'mode:2:i|on:true:b' yield { context1:
                    // 'a', mode: 2, on: true }.
                    return dic;
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
