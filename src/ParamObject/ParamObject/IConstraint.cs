/*
 * Constraints report their kind and accept or reject a proposed value.
 */
namespace ParamObj
{
    public enum ConstraintType { STEP, DISCRETE, RANGE, ANY, RESOURCE }

    public interface IConstraint
    {
        ConstraintType Type { get; }

        bool Validate(object ProposedValue);
    }
}
