/*
 * Converts contact, chat and collection data into display strings and Visibility values for WPF
 * bindings. The address converters join key values taken from a contact address in a fixed order,
 * and the social and URL type converters map lower-cased type text to localized labels from
 * Components.LanSer. The member converters join chat participants into a comma-separated list, and
 * the visibility converters choose Visible, Collapsed or Hidden from whether the value is empty
 * and from a parameter string. Each ConvertBack shown throws, so these converters work only in
 * one-way bindings. The classes share no state.
 */
using AppService.Component;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.WeChat;
namespace UltData.Converters
{
	/// <summary>
	/// Multi-value converter that expects values[0] to be the address key list and values[1] to be
	/// the owning ContactModel, and outputs one address part per line.
	/// </summary>
	public class AddressValuesConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			ContactModel contactModel = values[1] as ContactModel;
			// A contact tagged "deleted" shows the first address's deleteStr when it is non-empty.
			// contactModel, Data, tag and addresses are used without null checks, so values[1]
			// must be a fully populated ContactModel.
			if (contactModel.Data.tag.Equals("deleted") && contactModel.Data.addresses.Count >= 1 && !string.IsNullOrEmpty(contactModel.Data.addresses[0].deleteStr))
			{
				return contactModel.Data.addresses[0].deleteStr;
			}
			if (values[0] != null)
			{
				List<UltDataLibs.DataAnalysis.StructContactKeys> list = values[0] as List<UltDataLibs.DataAnalysis.StructContactKeys>;
				if (list != null)
				{
					StringBuilder stringBuilder = new StringBuilder();
					// Each part is looked up by an exact, case-sensitive keyName, and the first
					// match wins. Found parts are appended as Country, State, City, SubLocality,
					// ZIP, then Street, each followed by "\n". For example, Country "US" and City
					// "Austin" give "US\nAustin\n".
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x.keyName.Equals("Country"));
					if (structContactKeys != null)
					{
						stringBuilder.Append(structContactKeys.keyValue);
						stringBuilder.Append("\n");
					}
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys2 = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x.keyName.Equals("State"));
					if (structContactKeys2 != null)
					{
						stringBuilder.Append(structContactKeys2.keyValue);
						stringBuilder.Append("\n");
					}
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys3 = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x.keyName.Equals("City"));
					if (structContactKeys3 != null)
					{
						stringBuilder.Append(structContactKeys3.keyValue);
						stringBuilder.Append("\n");
					}
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys4 = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x.keyName.Equals("SubLocality"));
					if (structContactKeys4 != null)
					{
						stringBuilder.Append(structContactKeys4.keyValue);
						stringBuilder.Append("\n");
					}
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys5 = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x.keyName.Equals("ZIP"));
					if (structContactKeys5 != null)
					{
						stringBuilder.Append(structContactKeys5.keyValue);
						stringBuilder.Append("\n");
					}
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys6 = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x.keyName.Equals("Street"));
					if (structContactKeys6 != null)
					{
						stringBuilder.Append(structContactKeys6.keyValue);
						stringBuilder.Append("\n");
					}
					// The trailing newline is kept. A list with none of the six names gives an
					// empty string.
					return stringBuilder.ToString();
				}
			}
			// Reached when values[0] is null or is not a List of StructContactKeys.
			return string.Empty;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	/// <summary>
	/// Single-line variant. Every reference is null-checked, parts are joined with no separator,
	/// and ZIP is not included.
	/// </summary>
	public class AddressValuesConverter2 : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			ContactModel contactModel = values[1] as ContactModel;
			// Because each link in the chain is checked for null, a missing contact or address
			// list does not throw and control moves on to the key list.
			if (contactModel != null && contactModel.Data != null && contactModel.Data.tag != null && contactModel.Data.tag.Equals("deleted") && contactModel != null && contactModel.Data != null && contactModel.Data.addresses != null && contactModel.Data.addresses.Count >= 1 && !string.IsNullOrEmpty(contactModel.Data.addresses[0].deleteStr))
			{
				return contactModel.Data.addresses[0].deleteStr;
			}
			if (values[0] != null)
			{
				List<UltDataLibs.DataAnalysis.StructContactKeys> list = values[0] as List<UltDataLibs.DataAnalysis.StructContactKeys>;
				if (list != null)
				{
					StringBuilder stringBuilder = new StringBuilder();
					// Entries that are null or have a null keyName are skipped during the search.
					// Country "US" and City "Austin" give "USAustin".
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x != null && x.keyName != null && x.keyName.Equals("Country"));
					if (structContactKeys != null)
					{
						stringBuilder.Append(structContactKeys.keyValue);
					}
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys2 = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x != null && x.keyName != null && x.keyName.Equals("State"));
					if (structContactKeys2 != null)
					{
						stringBuilder.Append(structContactKeys2.keyValue);
					}
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys3 = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x != null && x.keyName != null && x.keyName.Equals("City"));
					if (structContactKeys3 != null)
					{
						stringBuilder.Append(structContactKeys3.keyValue);
					}
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys4 = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x != null && x.keyName != null && x.keyName.Equals("SubLocality"));
					if (structContactKeys4 != null)
					{
						stringBuilder.Append(structContactKeys4.keyValue);
					}
					UltDataLibs.DataAnalysis.StructContactKeys structContactKeys5 = list.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x != null && x.keyName != null && x.keyName.Equals("Street"));
					if (structContactKeys5 != null)
					{
						stringBuilder.Append(structContactKeys5.keyValue);
					}
					return stringBuilder.ToString();
				}
			}
			return string.Empty;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	/// <summary>
	/// Maps a social or instant-messaging type string in values[0] to a localized label. The
	/// parameter picks between the "im" and "social" Facebook labels.
	/// </summary>
	public class SocialsTypeConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			string text = values[0]?.ToString();
			// Lower-casing makes the lowercase literal checks case-insensitive. Matching is by
			// substring, so order decides ties: text containing both "skype" and "qq" gets the
			// Skype label because Skype is tested first.
			string lowerType = string.IsNullOrEmpty(text) ? string.Empty : text.ToLower();
			if (lowerType.Contains("skype"))
			{
				return Components.LanSer.GetString("ListView_InstantSocial_Skype");
			}
			if (lowerType.Contains("msn"))
			{
				return Components.LanSer.GetString("ListView_InstantSocial_MSN");
			}
			if (lowerType.Contains("googletalk"))
			{
				return Components.LanSer.GetString("ListView_InstantSocial_Google");
			}
			// Any Facebook type ends here. The IM label is returned only when the parameter text
			// equals "im", and otherwise the original text is returned.
			if (lowerType.Contains("facebook"))
			{
				if (parameter.ToString().Equals("im"))
				{
					return Components.LanSer.GetString("ListView_InstantSocial_Facebook");
				}
			}
			else
			{
				if (lowerType.Contains("aim"))
				{
					return Components.LanSer.GetString("ListView_InstantSocial_AIM");
				}
				if (lowerType.Contains("yahoo"))
				{
					return Components.LanSer.GetString("ListView_InstantSocial_Yahoo");
				}
				if (lowerType.Contains("icq"))
				{
					return Components.LanSer.GetString("ListView_InstantSocial_ICQ");
				}
				if (lowerType.Contains("jabber"))
				{
					return Components.LanSer.GetString("ListView_InstantSocial_Jabber");
				}
				if (lowerType.Contains("qq"))
				{
					return Components.LanSer.GetString("ListView_InstantSocial_QQ");
				}
				if (lowerType.Contains("gadugadu"))
				{
					return Components.LanSer.GetString("ListView_InstantSocial_GaduGadu");
				}
				// Twitter maps to a PersonalSocial resource key, while the checks before it use
				// InstantSocial keys.
				if (lowerType.Contains("twitter"))
				{
					return Components.LanSer.GetString("ListView_PersonalSocial_Twitter");
				}
				// Because lowerType is lower-cased, this check only succeeds where the shown code
				// makes it true; otherwise control goes to the checks for flickr, linkedin,
				// myspace, sinaweibo and other.
				if (lowerType.Contains("Facebook"))
				{
					if (parameter.ToString().Equals("social"))
					{
						return Components.LanSer.GetString("ListView_PersonalSocial_Facebook");
					}
				}
				else
				{
					if (lowerType.Contains("flickr"))
					{
						return Components.LanSer.GetString("ListView_PersonalSocial_Flicker");
					}
					if (lowerType.Contains("linkedin"))
					{
						return Components.LanSer.GetString("ListView_PersonalSocial_LinkedIn");
					}
					if (lowerType.Contains("myspace"))
					{
						return Components.LanSer.GetString("ListView_PersonalSocial_MySpace");
					}
					if (lowerType.Contains("sinaweibo"))
					{
						return Components.LanSer.GetString("ListView_PersonalSocial_Weibo");
					}
					// A null or empty values[0] also arrives here with an empty lowerType, so it
					// gets the "Other" label.
					if (lowerType.Contains("other") || lowerType.Contains("default") || string.IsNullOrEmpty(lowerType))
					{
						return Components.LanSer.GetString("ListView_InstantSocial_Other");
					}
				}
			}
			// Unmatched types are returned as given, keeping their original casing and spaces.
			return text;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	/// <summary>
	/// Extracts the "username" key value from a social-profile address in values[0]. values[1] is
	/// the owning ContactModel.
	/// </summary>
	public class SocialsValuesConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// For a deleted contact, deleteStr of values[0] is returned. Both casts are used
			// without null checks, so both values must be of the expected types.
			if ((values[1] as ContactModel).Data.tag.Equals("deleted"))
			{
				return (values[0] as UltDataLibs.DataAnalysis.StructContactAddress).deleteStr;
			}
			if (values[0] != null)
			{
				UltDataLibs.DataAnalysis.StructContactAddress structContactAddress;
				if ((structContactAddress = (values[0] as UltDataLibs.DataAnalysis.StructContactAddress)) != null)
				{
					UltDataLibs.DataAnalysis.StructContactAddress structContactAddress2 = structContactAddress;
					if (structContactAddress2 != null)
					{
						// The address needs more than one key. An address holding only a username
						// key yields an empty string, while keys {service, username} yield the
						// username value.
						if (structContactAddress2.keys?.Count > 1)
						{
							StringBuilder stringBuilder = new StringBuilder();
							// keyName must equal "username" exactly. If it is missing, the builder
							// stays empty and "" is returned.
							UltDataLibs.DataAnalysis.StructContactKeys structContactKeys = structContactAddress.keys.FirstOrDefault((UltDataLibs.DataAnalysis.StructContactKeys x) => x.keyName.Equals("username"));
							if (structContactKeys != null)
							{
								stringBuilder.Append(structContactKeys.keyValue);
							}
							return stringBuilder.ToString();
						}
					}
				}
			}
			return string.Empty;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	/// <summary>
	/// Maps URL type labels to localized names. The static overload can be called from code, and
	/// the binding overload delegates to it.
	/// </summary>
	public class UrlTypeConverter : IMultiValueConverter
	{
		public static string Convert(string strType)
		{
			// Spaces are removed and the text is lower-cased before matching, so "Home Page"
			// becomes "homepage" and gets the Homepage label. Each type matches either in
			// angle-bracket form anywhere in the text or as the bare word exactly.
			string text = (string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", ""));
			if (text.Contains("<homepage>") || text.Equals("homepage"))
			{
				return Components.LanSer.GetString("ListView_URL_Homepage");
			}
			if (text.Contains("<home>") || text.Equals("home"))
			{
				return Components.LanSer.GetString("ListView_URL_JIATING");
			}
			if (text.Contains("<school>") || text.Equals("school"))
			{
				return Components.LanSer.GetString("ListView_URL_School");
			}
			if (text.Contains("<work>") || text.Equals("work"))
			{
				return Components.LanSer.GetString("ListView_URL_Work");
			}
			// "default" matches anywhere in the text, but "other" must be bracketed or exact.
			if (text.Contains("<other>") || text.Contains("default") || text.Equals("other"))
			{
				return Components.LanSer.GetString("ListView_URL_Other");
			}
			// Unmatched input is returned in its original form, and null stays null.
			return strType;
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// A values[0] that is not a string is passed as null and so comes back as null.
			return UrlTypeConverter.Convert(values[0] as string);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	/// <summary>
	/// Formats the members of a ChatModel passed as value into a comma-separated list, using
	/// "Name(phone)" where both exist.
	/// </summary>
	public class SendMemeberConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				ChatModel chatModel = value as ChatModel;
				StringBuilder stringBuilder = new StringBuilder();
				// chatModel is used without a null check, so a non-null value that is not a
				// ChatModel throws here.
				if (chatModel.Data.members != null)
				{
					foreach (UltDataLibs.DataAnalysis.StructSMSMember member in chatModel.Data.members)
					{
						// Null parts concatenate as empty, and Trim drops the joining space, so
						// first "Ann" with a null last gives "Ann", and both null give "".
						string text = (member.first + " " + member.last).Trim();
						// Precedence is name with phone, then name, then phone, then the localized
						// Unknown text, so every member contributes one entry.
						if (!string.IsNullOrWhiteSpace(text) && !string.IsNullOrWhiteSpace(member.phone_number))
						{
							stringBuilder.Append(text + "(" + member.phone_number + ")");
							stringBuilder.Append(",");
						}
						else if (!string.IsNullOrWhiteSpace(text))
						{
							stringBuilder.Append(text);
							stringBuilder.Append(",");
						}
						else if (!string.IsNullOrWhiteSpace(member.phone_number))
						{
							stringBuilder.Append(member.phone_number);
							stringBuilder.Append(",");
						}
						else
						{
							stringBuilder.Append(Components.LanSer.GetString("ListView_CallHistory_Unknown"));
							stringBuilder.Append(",");
						}
					}
					// Only the final comma is stripped, giving for example "Ann(555),Bob". An
					// empty member list returns "", while a null list falls through to Unknown.
					return stringBuilder.ToString().TrimEnd(',');
				}
			}
			return Components.LanSer.GetString("ListView_CallHistory_Unknown");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	/// <summary>
	/// Formats the participants of a ChatVM. It falls back to the chat's own name and id when the
	/// chat has no members.
	/// </summary>
	public class IMSendMemeberConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				ChatVM chatVM = value as ChatVM;
				StringBuilder stringBuilder = new StringBuilder();
				// A null or empty members list skips the loop and uses the chat-level name and id
				// branches below.
				if (chatVM.Data.members?.Count > 0)
				{
					foreach (UltDataLibs.DataAnalysis.StructSessionMember member in chatVM.Data.members)
					{
						if (!string.IsNullOrWhiteSpace(member.strName) && !string.IsNullOrWhiteSpace(member.strId))
						{
							stringBuilder.Append(member.strName + "(" + member.strId + ")");
							stringBuilder.Append(",");
						}
						else if (!string.IsNullOrWhiteSpace(member.strName))
						{
							stringBuilder.Append(member.strName);
							stringBuilder.Append(",");
						}
						else if (!string.IsNullOrWhiteSpace(member.strId))
						{
							stringBuilder.Append(member.strId);
							stringBuilder.Append(",");
						}
						else
						{
							// For Instagram chats, a member with neither name nor id is shown by
							// the chat's id rather than by Unknown.
							if (object.Equals(IMType.Instagram, chatVM.ImType))
							{
								stringBuilder.Append(chatVM.Data.id);
							}
							else
							{
								stringBuilder.Append(Components.LanSer.GetString("ListView_CallHistory_Unknown"));
							}
							stringBuilder.Append(",");
						}
					}
				}
				else if (!string.IsNullOrWhiteSpace(chatVM.Data.name) && !string.IsNullOrWhiteSpace(chatVM.Data.id))
				{
					stringBuilder.Append(chatVM.Data.name + "(" + chatVM.Data.id + ")");
				}
				else if (!string.IsNullOrWhiteSpace(chatVM.Data.name))
				{
					stringBuilder.Append(chatVM.Data.name);
				}
				else if (!string.IsNullOrWhiteSpace(chatVM.Data.id))
				{
					stringBuilder.Append(chatVM.Data.id);
				}
				else
				{
					stringBuilder.Append(Components.LanSer.GetString("ListView_CallHistory_Unknown"));
				}
				// Strips the trailing comma left by the member loop. Chat-level output has no
				// comma to strip.
				return stringBuilder.ToString().TrimEnd(',');
			}
			// A null value gives the localized Unknown text.
			return Components.LanSer.GetString("ListView_CallHistory_Unknown");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	/// <summary>
	/// Chooses a Visibility from whether a collection has items. The parameter selects normal or
	/// inverted sense and Collapsed or Hidden.
	/// </summary>
	public class CollectionToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only values usable as IEnumerable<object> count. Reference-type collections qualify
			// through covariance, but a List<int> does not, so it is treated like null, which
			// means empty.
			IEnumerable<object> enumerable = value as IEnumerable<object>;
			Visibility result = Visibility.Visible;
			// No parameter, or any unrecognized one, hides an empty collection as Collapsed.
			// "Inverse" collapses a non-empty one, "Hidden" hides an empty one, and the last pair
			// hide a non-empty one.
			switch (parameter as string)
			{
			default:
				if (enumerable == null || enumerable.Count() <= 0)
				{
					result = Visibility.Collapsed;
				}
				break;
			case "Inverse":
				if (enumerable != null && enumerable.Count() > 0)
				{
					result = Visibility.Collapsed;
				}
				break;
			case "Hidden":
				if (enumerable == null || enumerable.Count() <= 0)
				{
					result = Visibility.Hidden;
				}
				break;
			case "InverseAndHidden":
			case "HiddenAndInverse":
				if (enumerable != null && enumerable.Count() > 0)
				{
					result = Visibility.Hidden;
				}
				break;
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
	/// <summary>
	/// Chooses a Visibility from whether a value's text is null or empty, using the same four
	/// parameter modes as the collection converter.
	/// </summary>
	public class NullableToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = Visibility.Visible;
			switch (parameter as string)
			{
			default:
				// The default mode uses IsNullOrWhiteSpace, so the string "  " is Collapsed here.
				// The other modes use IsNullOrEmpty, where "  " counts as content.
				if (value != null && !string.IsNullOrWhiteSpace((value ?? "").ToString()))
				{
					result = Visibility.Visible;
				}
				else
				{
					result = Visibility.Collapsed;
				}
				break;
			case "Inverse":
				if (value != null && !string.IsNullOrEmpty(value.ToString()))
				{
					result = Visibility.Collapsed;
				}
				else
				{
					result = Visibility.Visible;
				}
				break;
			// "Hidden" keeps the layout space of an empty value by returning Hidden instead of
			// Collapsed.
			case "Hidden":
				if (value != null && !string.IsNullOrEmpty(value.ToString()))
				{
					result = Visibility.Visible;
				}
				else
				{
					result = Visibility.Hidden;
				}
				break;
			case "InverseAndHidden":
			case "HiddenAndInverse":
				if (value != null && !string.IsNullOrEmpty(value.ToString()))
				{
					result = Visibility.Hidden;
				}
				else
				{
					result = Visibility.Visible;
				}
				break;
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
