/*
 * Line segment from FloatLineSegment2d that carries a caller-chosen Tag object and float values at
 * its start and end. The counter overload takes the id counter as its last argument, unlike the
 * BigRational version, where the counter comes third.
 */
namespace Phx.Infrastructure.Graphics
{
    public class TaggedFloatLineSegment2d<T> : FloatLineSegment2d
    {
        public T Tag;
        public float StartTag;
        public float EndTag;

        public TaggedFloatLineSegment2d(FloatVector2d p, FloatVector2d q, T t, float startTag, float endTag, ref int id_counter)
            : base(p, q, ref id_counter)
        {
            this.Tag = t;
            this.StartTag = startTag;
            this.EndTag = endTag;
        }

        public TaggedFloatLineSegment2d(FloatVector2d p, FloatVector2d q, T t, float startTag, float endTag)
            : base(p, q)
        {
            this.Tag = t;
            this.StartTag = startTag;
            this.EndTag = endTag;
        }

    }
}
