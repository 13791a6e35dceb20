/// <summary>
/// Text markers used while converting lambdas.
/// </summary>
internal static class LambdaData
{
    /// <summary>
    /// The text standing before a lambda's capture list when a templated lambda's call operator
    /// is invoked explicitly, as in "template operator()[...]" produced from
    /// "lambda.template operator()&lt;T&gt;(...)".
    /// </summary>
    public const string LAMBDA_TEMPLATED_OPERATOR_INVOCATION = "template operator()";
}
