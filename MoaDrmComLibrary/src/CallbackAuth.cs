/// <summary>
/// Callback that receives an authorization request as a CSAuthRequest.
/// </summary>
public delegate void CallbackAuth(CSAuthRequest request);
