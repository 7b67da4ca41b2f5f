namespace BrilaTix.Enums;

// Analytics event and parameter names, sent as written
public enum EventName
{
    /// <summary>
    /// Member names are sent as the event string, so renaming a member changes what is sent.
    /// </summary>
    screen_view,
    SignIn,
    register,
    subscription,
    track_share,
    select_content,
    share
}

public enum ParamName
{
    screen_name,
    State,
    result,
    value,
    item_id,
    price,
    currency,
    share_destination,
    content_type
}
