/*
 * Adjusts a body's acceleration in place. SolveConstraint takes the running acceleration by ref,
 * along with the body's velocity and position, and adds its own term, so several constraints can
 * be applied in turn to one value. The base version leaves the acceleration unchanged.
 */
using SlimDX;


namespace LittleBigTable
{
    public class Constraint
    {
        public virtual void SolveConstraint(ref Vector3 accelerate, Vector3 velocity, Vector3 position)
        { }
    }

    public class AirFriction : Constraint
    {
        public float Cofficient;

        public AirFriction(float cofficient)
        {
            Cofficient = cofficient;
        }
        public override void SolveConstraint(ref Vector3 accelerate, Vector3 velocity, Vector3 position)
        {
            // Linear drag: subtracts Cofficient times velocity, so for a positive Cofficient it
            // opposes motion.
            accelerate = accelerate - Cofficient * velocity;
        }
    }

    public class Spring : Constraint
    {
        public float Stiffness;
        public Vector3 SpringPosition;
        public float SpringDamping;
        public float Mass;
        public float RestLength;

        public Spring(float mass, float stiffness, float springDamping, float restLength, Vector3 springPosition)
        {
            Mass = mass;
            SpringPosition = springPosition;
            RestLength = restLength;
            Stiffness = stiffness;
            SpringDamping = springDamping;
        }
        public override void SolveConstraint(ref Vector3 accelerate, Vector3 velocity, Vector3 position)
        {
            Vector3 dir = (SpringPosition - position) / (position - SpringPosition).Length();
            Vector3 acc = ((position - SpringPosition).Length() - RestLength) * dir;
            // For example, a body 3 units out with RestLength 1, Stiffness 10, Mass 2 and zero
            // velocity gets 10 added toward SpringPosition.
            accelerate = accelerate + (Stiffness * acc - SpringDamping * Vector3.Dot(velocity, dir) * dir) / Mass;
        }
    }
}
