<?xml version="1.0" encoding="utf-8"?>
<!-- Shared by the e-Defter stylesheets: the page head and the document's header (kind, company, period). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template name="head">
    <xsl:param name="title"/>
    <head>
      <meta charset="utf-8"/>
      <title><xsl:value-of select="$title"/></title>
      <style>body { font-family: sans-serif; font-size: 12px; } table { border-collapse: collapse; margin-bottom: 16px; } th, td { border: 1px solid #999; padding: 3px 6px; } td.tutar { text-align: right; }</style>
    </head>
  </xsl:template>

  <xsl:template name="header">
    <xsl:param name="title"/>
    <xsl:variable name="info" select="//*[local-name()='documentInfo']"/>
    <xsl:variable name="org" select="//*[local-name()='organizationIdentifiers']"/>
    <h1><xsl:value-of select="$title"/></h1>
    <p>Belge türü: <xsl:value-of select="local-name(/*)"/>
      <xsl:if test="$info/*[local-name()='entriesType']"> (<xsl:value-of select="$info/*[local-name()='entriesType']"/>)</xsl:if></p>
    <p>Firma: <xsl:value-of select="$org/*[local-name()='organizationDescription']"/>
      — VKN: <xsl:value-of select="$org/*[local-name()='organizationIdentifier']"/></p>
    <p>Dönem: <xsl:value-of select="$info/*[local-name()='periodCoveredStart']"/> – <xsl:value-of select="$info/*[local-name()='periodCoveredEnd']"/></p>
  </xsl:template>

  <!-- One row of a journal line: entry number, date, account, debit, credit, comment. -->
  <xsl:template name="line">
    <xsl:variable name="entry" select="ancestor::*[local-name()='entryHeader']"/>
    <xsl:variable name="amount" select="*[local-name()='amount']"/>
    <xsl:variable name="dc" select="*[local-name()='debitCreditCode']"/>
    <tr>
      <td><xsl:value-of select="$entry/*[local-name()='entryNumberCounter']"/></td>
      <td><xsl:value-of select="$entry/*[local-name()='enteredDate']"/></td>
      <td><xsl:value-of select="*[local-name()='account']/*[local-name()='accountMainID']"/></td>
      <td><xsl:value-of select="*[local-name()='account']/*[local-name()='accountMainDescription']"/></td>
      <td class="tutar"><xsl:if test="$dc='D'"><xsl:value-of select="$amount"/></xsl:if></td>
      <td class="tutar"><xsl:if test="$dc='C'"><xsl:value-of select="$amount"/></xsl:if></td>
      <td><xsl:value-of select="*[local-name()='detailComment']"/></td>
    </tr>
  </xsl:template>

  <xsl:template name="line-head">
    <tr><th>Yevmiye No</th><th>Tarih</th><th>Hesap Kodu</th><th>Hesap Adı</th><th>Borç</th><th>Alacak</th><th>Açıklama</th></tr>
  </xsl:template>

  <!-- The leaf fields under the document and company information, as name/value rows. -->
  <xsl:template name="fields">
    <table>
      <tr><th>Alan</th><th>Değer</th></tr>
      <xsl:for-each select="//*[local-name()='documentInfo' or local-name()='entityInformation']//*[not(*)]">
        <tr><td><xsl:value-of select="local-name()"/></td><td><xsl:value-of select="."/></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
