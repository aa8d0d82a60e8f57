/*
 * Serializable container of generator pools: four lists of shape getters, one ingredient getter
 * and one magic-flask getter.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class GeneratorPools  {
    public List<ShapeObjectGetter> good;
    public List<ShapeObjectGetter> bad;
    public List<ShapeObjectGetter> easy;
    public List<ShapeObjectGetter> hard;
    public IngredientObjectGetter ingredients;
    public SingleObjectGetter MagicFlask;
}
