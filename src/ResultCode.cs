/// <summary>
/// Outcome codes; None is zero because it is the first member.
/// </summary>
internal enum ResultCode
{
  None,
  Null,
  Exists,
  Exception,
  OutOfCredit,
  InvalidHash,
  SerialNotFound,
  ContentNotFound,
  ProductNotFound,
  HardwareAddError,
}
