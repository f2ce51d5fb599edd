/*
 * Kinds of content the viewer can show; PDF is the only one and the default.
 */
public enum ContentMode
{
  Pdf,
}
