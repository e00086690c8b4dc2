/*
 * Marks an int field for an Inspector drawer, carrying an optional unit label and a step size. The
 * parameterless constructor uses a step of 1.
 */
using UnityEngine;

public class ImportantIntAttribute : PropertyAttribute
{
    public readonly string unit;
    public readonly int stepSize;

    public ImportantIntAttribute()
    {
        stepSize = 1;
    }

    public ImportantIntAttribute(int stepSize)
    {
        this.stepSize = stepSize;
    }

    public ImportantIntAttribute(string unit)
    {
        this.unit = unit;
    }

    public ImportantIntAttribute(string unit, int stepSize)
    {
        this.unit = unit;
        this.stepSize = stepSize;
    }
}
