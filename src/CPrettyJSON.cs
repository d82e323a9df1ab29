using System.Text;

public static class CPrettyJSON
{
	private const string INDENT = "\t";

	/// <summary>
	/// Puts each member and element of compact JSON on a line of its own, indented by depth; text
	/// inside strings (escapes included) is copied as it is.
	/// </summary>
	public static string FormatJson(string aJson)
	{
		StringBuilder sb = new StringBuilder();
		int depth = 0;
		bool quoted = false;
		for (int i = 0; i < aJson.Length; i++)
		{
			char c = aJson[i];
			if (quoted)
			{
				sb.Append(c);
				if (c == '\\' && i + 1 < aJson.Length)
					sb.Append(aJson[++i]);
				else if (c == '"')
					quoted = false;
				continue;
			}
			switch (c)
			{
				case '"':
					quoted = true;
					sb.Append(c);
					break;
				case '{':
				case '[':
					sb.Append(c);
					// An empty object or array stays on one line.
					if (i + 1 < aJson.Length && (aJson[i + 1] == '}' || aJson[i + 1] == ']'))
						sb.Append(aJson[++i]);
					else
						NewLine(sb, ++depth);
					break;
				case '}':
				case ']':
					NewLine(sb, --depth);
					sb.Append(c);
					break;
				case ',':
					sb.Append(c);
					NewLine(sb, depth);
					break;
				case ':':
					sb.Append(": ");
					break;
				default:
					if (!char.IsWhiteSpace(c))
						sb.Append(c);
					break;
			}
		}
		return sb.ToString();
	}

	private static void NewLine(StringBuilder aSb, int aDepth)
	{
		aSb.Append('\n');
		for (int i = 0; i < aDepth; i++)
			aSb.Append(INDENT);
	}
}
